/*
 * Builds configuration from the required appsetting.json file plus environment variables. Other
 * classes read this configuration too.
 */
using Microsoft.Extensions.Configuration;
using System.IO;

namespace CertDaemon
{
    public class LogUtil
    {
        internal static IConfiguration configuration =
            new ConfigurationBuilder().AddJsonFile("appsetting.json", false, true).AddEnvironmentVariables().Build();
        private static string path = configuration.GetValue<string>("logfilepath");

        public static void WriteToFile(string message)
        {
            // Each call replaces the file's whole content with this single message.
            File.WriteAllText(path, message);
        }

        public void WriteToSystemlog() { }

    }
}
