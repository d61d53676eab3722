using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace CertDaemon.Tests
{
    public class SyncJobTests
    {
        [Fact]
        public void Daemon_CopiesNewCertificatesFromVault()
        {
            string folder = Directory.CreateTempSubdirectory().FullName + "/";
            Directory.CreateDirectory(folder + "haproxy");
            File.WriteAllText(folder + "secrets.json",
                "{\"geo1\":{\"geo1\":\"CERT1\"},\"geo2\":{\"geo2\":\"CERT2\"},\"geo3\":{\"other\":\"X\"},\"geo4\":{\"geo4\":\"CERT4\"}}");
            File.WriteAllText(folder + "geolist.txt", "geo4\n");
            var daemon = new ProcessStartInfo("dotnet", AppContext.BaseDirectory + "CertDaemon.dll");
            daemon.Environment["inputfilepath"] = folder + "geolist.txt";
            daemon.Environment["logfilepath"] = folder + "log.txt";
            daemon.Environment["haproxyfolderpath"] = folder + "haproxy/";
            bool missingLogged = false;
            using (var vault = Process.Start("dotnet", new[] { AppContext.BaseDirectory + "VaultStub.dll", folder + "secrets.json" }))
            using (var running = Process.Start(daemon))
            {
                try
                {
                    // The daemon rewrites the log on every pass, so it is read while the daemon runs.
                    var watch = Stopwatch.StartNew();
                    while (watch.Elapsed < TimeSpan.FromSeconds(30)
                        && !(missingLogged && Read(folder + "haproxy/geo1") == "CERT1" && Read(folder + "haproxy/geo2") == "CERT2"))
                    {
                        missingLogged |= Read(folder + "log.txt").EndsWith(":certificate is missing from vault response");
                        Thread.Sleep(50);
                    }
                }
                finally
                {
                    running.Kill(true);
                    vault.Kill(true);
                    running.WaitForExit();
                }
            }
            Assert.Equal("CERT1", Read(folder + "haproxy/geo1"));
            Assert.Equal("CERT2", Read(folder + "haproxy/geo2"));
            Assert.False(File.Exists(folder + "haproxy/geo3"));
            Assert.False(File.Exists(folder + "haproxy/geo4"));
            Assert.True(missingLogged);
            Assert.Superset(new HashSet<string> { "geo1", "geo2" }, File.ReadAllLines(folder + "geolist.txt").ToHashSet());
            Directory.Delete(folder, true);
        }

        static string Read(string path)
        {
            try { return File.ReadAllText(path); }
            catch (IOException) { return ""; }
        }
    }
}
