using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace HotelCMSCron.Tests
{
    // Each test starts HotelCMSCron.exe under mono, as the scheduler would, with a Mono registry of its own.
    public class HotelCMSCronTests : IDisposable
    {
        static readonly string Here = AppDomain.CurrentDomain.BaseDirectory;
        readonly string temp = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        public void Dispose()
        {
            Directory.Delete(temp, true);
        }

        static Process Start(string file, string arguments, string registry)
        {
            ProcessStartInfo info = new ProcessStartInfo(file, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            if (registry != null)
                info.EnvironmentVariables["MONO_REGISTRY_PATH"] = registry;
            return Process.Start(info);
        }

        static string Run(string file, string arguments, string registry)
        {
            using (Process process = Start(file, arguments, registry))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        static string Cron(string registry)
        {
            return Run("mono", "\"" + Path.Combine(Here, "HotelCMSCron.exe") + "\"", registry);
        }

        [Fact]
        public void WithoutInstallNothingRuns()
        {
            string output = Cron(temp);

            int registry = output.IndexOf("Error Occurred : SINC Registry not found");
            Assert.True(registry >= 0, output);
            Assert.True(output.IndexOf("The type initializer for 'HotelCMSCron.SincCallerClass' threw an exception.") > registry, output);
            Assert.DoesNotContain("console finish", output);
        }
    }
}
