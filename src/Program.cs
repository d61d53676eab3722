/*
 * Runs an endless sync loop between Vault and a folder of certificate files. At start it loads the
 * names already handled from the file at inputfilepath; that file is created empty if it is
 * missing. Each pass lists secret names from the local Vault KV metadata endpoint and keeps the
 * names not yet in that set. For each kept name it fetches the secret and writes the value stored
 * under that same name to a file. The name is then added to the set. The pass ends by appending
 * the newly written names to the input file, so they are skipped on later passes and after a
 * restart.
 */
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace CertDaemon
{
    class Program
    {
        static void Main(string[] args)
        {
            IConfiguration configuration =
                new ConfigurationBuilder().AddJsonFile("appsetting.json", false, true).AddEnvironmentVariables().Build();
            string path = configuration.GetValue<string>("inputfilepath");
            HashSet<String> mainSet = FileUtil.ReadFromFile(path);
            while (true)
            {
                // Rebuilt on each pass, so it holds only the names that are new in this pass.
                List<String> currgeolist = new List<string>();

                //Retrieving geolevel from vault
                var listResponse = RestUtil.Get("http://localhost:8200/v1/secret/metadata/?list=true");
                if (listResponse != null && listResponse.StatusCode == HttpStatusCode.OK)
                {
                    var list = Transformer.ConvertResponseToList(listResponse.Value);
                    foreach (string item in list)
                    {
                        // The set holds names from the input file plus every name written since
                        // start, so a name is fetched again only while its writes keep failing.
                        if (!mainSet.Contains(item))
                        {
                            currgeolist.Add(item);
                        }
                    }
                }
                else
                {
                    LogUtil.WriteToFile(DateTime.Now.ToString() + ":vault api did not return valid response for list query");
                    // Skips both the fetch loop and the append, then lists again straight away on
                    // the next pass.
                    continue;
                }

                // Retrieving certificate for geolevel from vault
                foreach (String item in currgeolist)
                {
                    var httpResponse = RestUtil.Get("http://localhost:8200/v1/secret/data/" + item);
                    if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.OK)
                    {
                        // The secret's data must contain a field named like the secret itself; for
                        // example, item "eu" is read from data.data.eu.
                        String certificate = Transformer.ConvertResponseToValue(httpResponse.Value, item);
                        if (String.IsNullOrEmpty(certificate))
                        {
                            LogUtil.WriteToFile(DateTime.Now.ToString() + ":certificate is missing from vault response");
                        }
                        else
                        {
                            // No separator is inserted, so haproxyfolderpath must end with one;
                            // for example, "/certs/" plus "eu" gives "/certs/eu".
                            FileUtil.CreateCertificate(configuration.GetValue<string>("haproxyfolderpath") + item, certificate);
                            // Adding the name here is what makes the append filter below include
                            // it.
                            mainSet.Add(item);
                        }

                    }
                    else
                    {
                        LogUtil.WriteToFile(DateTime.Now.ToString() + ":vault api did not return valid response for cert query");
                    }
                }

                // Appends only the items written in this pass; failed ones are retried and are
                // appended once they succeed.
                FileUtil.AddToFile(path,currgeolist.Where(mainSet.Contains));



            }
        }
    }
}
