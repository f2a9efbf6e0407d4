/*
 * Runs HotelCMSCron.exe end to end under mono and checks its console output, the paths the local
 * HTTPS server reports, and the EPG converter log. Each test instance gets a fresh temp folder and
 * a free loopback port. Install runs install.sh to lay out an install and a Mono registry beside
 * it. Serve starts sinc_server.py on that install's SSL folder and waits for the port to accept
 * connections. Cron then runs the program against the registry, and Served stops the server and
 * reads what it printed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace HotelCMSCron.Tests
{
    // Each test starts HotelCMSCron.exe under mono, as the scheduler would, with a Mono registry of its own,
    // a stand-in HotelTV install laid by stubs/install.sh and the stand-in SINC server.
    public class HotelCMSCronTests : IDisposable
    {
        const string Weather = "/weatherDetails/processWeatherForecast";
        const string Flight = "/flightDetails/processFlightData";
        static readonly string Here = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Four directory levels up from the folder holding the test binaries.
        /// </summary>
        static readonly string Stubs = Path.GetFullPath(Path.Combine(Here, "..", "..", "..", "..", "stubs"));

        readonly string temp = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        readonly int port = FreePort();
        Process server;

        public void Dispose()
        {
            if (server != null && !server.HasExited)
                server.Kill();
            Directory.Delete(temp, true);
        }

        /// <summary>
        /// Binding port 0 lets the OS pick an unused port, which is read and released so the server
        /// can bind it later.
        /// </summary>
        static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int free = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return free;
        }

        /// <summary>
        /// Polls at most 100 times, 100 ms apart, so about 10 seconds. It returns silently on
        /// timeout, leaving the caller's asserts to fail.
        /// </summary>
        static void Until(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++)
                Thread.Sleep(100);
        }

        static Process Start(string file, string arguments, string registry)
        {
            ProcessStartInfo info = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            // The server is started with null, so it inherits the test's environment. Only the
            // install, cron and cert-sync runs get the private registry.
            if (registry != null)
            {
                info.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
                // Mono's certificate store of the current user.
                info.EnvironmentVariables["XDG_CONFIG_HOME"] = registry + ".config";
            }
            return Process.Start(info);
        }

        static string Run(string file, string arguments, string registry)
        {
            using (Process process = Start(file, arguments, registry))
            {
                // Draining stdout before WaitForExit keeps the child from blocking on a full pipe.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        static string Cron(string registry)
        {
            return Run("mono", "\"" + Path.Combine(Here, "HotelCMSCron.exe") + "\"", registry);
        }

        // Lays an install at temp/name, with a server certificate for host, registered in the Mono registry temp/name.registry.
        string Install(string name, string host = "localhost")
        {
            string folder = Path.Combine(temp, name);
            // Passes the folder, the SINC URL with this test's port, and the host named in the
            // server certificate. MONO_REGISTRY_PATH makes the script's registry writes land in
            // folder.registry.
            Run("bash", string.Format("\"{0}\" \"{1}\" https://localhost:{2} {3}", Path.Combine(Stubs, "install.sh"), folder, port, host), folder + ".registry");
            return folder;
        }

        void Serve(string install)
        {
            server = Start("python3", string.Format("\"{0}\" {1} \"{2}\"", Path.Combine(Stubs, "sinc_server.py"), port,
                Path.Combine(install, "Server/Apache/conf/ssl")), null);
            Until(() =>
            {
                // A successful connect means the server is listening.
                try { new TcpClient("localhost", port).Close(); return true; }
                catch (SocketException) { return false; }
            });
        }

        // Stops the server and gives the paths that it was called on.
        string Served()
        {
            server.Kill();
            // Once the server is killed its stdout closes, so ReadToEnd returns everything it
            // printed, one requested path per line.
            return server.StandardOutput.ReadToEnd();
        }

        static string EpgLog(string install)
        {
            return Path.Combine(install, "htdocs/data/epgxml/epgConvertor.log");
        }

        [Fact]
        public void WithoutInstallNothingRuns()
        {
            // The empty temp folder serves as a registry with no keys, so the install lookup
            // fails.
            string output = Cron(temp);

            int registry = output.IndexOf("Error Occurred : SINC Registry not found");
            Assert.True(registry >= 0, output);
            // The registry error must appear before the type initializer failure.
            Assert.True(output.IndexOf("The type initializer for 'HotelCMSCron.SincCallerClass' threw an exception.") > registry, output);
            Assert.DoesNotContain("console finish", output);
        }

        [Fact]
        public void OneRunDoesEveryJob()
        {
            string install = Install("Hotel TV");
            Serve(install);

            string output = Cron(install + ".registry");

            Assert.Contains("proto : https , host : localhost, port : " + port, output);
            Assert.Contains("console finish", output);
            Assert.Equal(Weather + "\n" + Flight + "\n", Served());
            // The log may be written after cron exits, so the test waits until the file exists and
            // has content.
            Until(() => File.Exists(EpgLog(install)) && File.ReadAllText(EpgLog(install)) != "");
            // The log is expected to hold just the install path followed by a newline.
            Assert.Equal(install + "\n", File.ReadAllText(EpgLog(install)));
        }

        [Fact]
        public void InstallUnderWow6432NodeIsFound()
        {
            string install = Install("install");
            string software = Path.Combine(install + ".registry", "LocalMachine", "software");
            Directory.CreateDirectory(Path.Combine(software, "wow6432node"));
            // Moving the quavilor key folder under wow6432node leaves the install reachable only
            // through that branch.
            Directory.Move(Path.Combine(software, "quavilor"), Path.Combine(software, "wow6432node", "quavilor"));
            Serve(install);

            Cron(install + ".registry");

            Assert.StartsWith(Weather + "\n", Served());
        }

        [Theory]
        [InlineData(false, "localhost")] // a certificate for localhost from another CA
        [InlineData(true, "sinc.invalid")] // a certificate for another host from the install's CA, which the store also trusts
        public void ServerWithAnotherCertificateIsRefused(bool sameCA, string host)
        {
            string install = Install("install", host);
            if (sameCA)
                Run("cert-sync", "--user \"" + Path.Combine(install, "Server/Apache/conf/ssl/hospitalitysolutionCA.cer") + "\"", install + ".registry");
            // With sameCA false, the server uses the certificate of a second install, whose CA the
            // first install's store does not hold.
            Serve(sameCA ? install : Install("other"));

            string output = Cron(install + ".registry");

            Assert.Contains("TrustFailure", output);
            Assert.DoesNotContain(Flight, Served());
            Assert.False(File.Exists(EpgLog(install)));
        }
    }
}
