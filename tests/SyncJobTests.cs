/*
 * Runs the built daemon and the Vault stub as separate processes to check a full sync against real
 * files. In the secrets file, geo1 and geo2 hold a field named after themselves, geo3 holds only
 * an unrelated field, and geo4 is already in the tracking list. The test polls the files until
 * geo1 is copied, geo2 is tracked and the missing-certificate line has been logged, or until 30
 * seconds pass. It then kills both processes and asserts on the files they left.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace CertDaemon.Tests
{
    public class SyncJobTests
    {
        [Fact]
        public void Daemon_CopiesNewCertificatesFromVault()
        {
            // The trailing slash is needed because every path below is built by plain
            // concatenation.
            string folder = Directory.CreateTempSubdirectory().FullName + "/";
            Directory.CreateDirectory(folder + "haproxy");
            File.WriteAllText(folder + "secrets.json",
                "{\"geo1\":{\"geo1\":\"CERT1\"},\"geo2\":{\"geo2\":\"CERT2\"},\"geo3\":{\"other\":\"X\"},\"geo4\":{\"geo4\":\"CERT4\"}}");
            File.WriteAllText(folder + "geolist.txt", "geo4\n");
            var daemon = new ProcessStartInfo("dotnet", AppContext.BaseDirectory + "CertDaemon.dll");
            daemon.Environment["inputfilepath"] = folder + "geolist.txt";
            daemon.Environment["logfilepath"] = folder + "log.txt";
            daemon.Environment["haproxyfolderpath"] = folder + "haproxy/";
            // This must match the stub's second argument, or every stub answer is 403.
            daemon.Environment["vaulttoken"] = "test-token";
            bool missingLogged = false;
            using (var vault = Process.Start("dotnet", new[] { AppContext.BaseDirectory + "VaultStub.dll", folder + "secrets.json", "test-token" }))
            using (var running = Process.Start(daemon))
            {
                try
                {
                    // The daemon rewrites the log on every pass, so it is read while the daemon runs.
                    var watch = Stopwatch.StartNew();
                    while (watch.Elapsed < TimeSpan.FromSeconds(30)
                        && !(missingLogged && Read(folder + "haproxy/geo1") == "CERT1" && Read(folder + "geolist.txt").Contains("geo2")))
                    {
                        // The OR keeps the flag set once the line has been seen, even after a
                        // later pass overwrites the log.
                        missingLogged |= Read(folder + "log.txt").EndsWith(":certificate is missing from vault response");
                        Thread.Sleep(50);
                    }
                }
                finally
                {
                    // Runs in finally so that neither process outlives a timeout or an exception;
                    // waiting for exit stops the daemon from writing files while the asserts read
                    // them.
                    running.Kill(true);
                    vault.Kill(true);
                    running.WaitForExit();
                }
            }
            Assert.Equal("CERT1", Read(folder + "haproxy/geo1"));
            Assert.Equal("CERT2", Read(folder + "haproxy/geo2"));
            Assert.False(File.Exists(folder + "haproxy/geo3"));
            // geo4 was already tracked, so the daemon is expected never to fetch it.
            Assert.False(File.Exists(folder + "haproxy/geo4"));
            Assert.True(missingLogged);
            // geo3 keeps failing and stays out of the tracking file.
            Assert.Equal(new[] { "geo4", "geo1", "geo2" }, File.ReadAllLines(folder + "geolist.txt"));
            Directory.Delete(folder, true);
        }

        static string Read(string path)
        {
            // A missing file or one locked by the daemon reads as empty, so polling keeps going.
            try { return File.ReadAllText(path); }
            catch (IOException) { return ""; }
        }
    }
}
