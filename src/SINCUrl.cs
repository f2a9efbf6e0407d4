/*
 * Works out the server base URL once, in a static constructor, by running the bundled PHP
 * interpreter with the install folder's php.ini on a settings script and parsing its standard
 * output. The fields are set only when the process exits with 0, writes nothing to standard error
 * and prints text that splits on colons into exactly three parts. In every other case, including
 * any exception, a message is printed, the fields stay null and SINCUri returns a fixed loopback
 * URL.
 */
using System;
using System.Diagnostics;
namespace HotelCMSCron
{
    internal class SINCUrl
    {
        private static string sincProto;
        private static string sincHost;
        private static string sincPort;
        private static string installLocation;
        static SINCUrl()
        {
            
            try
            {
                
                    string output = string.Empty;
                    string error = string.Empty;

                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    startInfo.CreateNoWindow = true;
                    startInfo.RedirectStandardError = true;
                    startInfo.RedirectStandardOutput = true;
                    startInfo.UseShellExecute = false;
                    startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    installLocation = SINCRegistry.readRegistry();
                    startInfo.FileName = installLocation + @"\Server\PHP5\php";
                    startInfo.Arguments = string.Format("{0} \"{1}\" \"{2}\"", "-c",
                        installLocation + @"\php.ini",
                        installLocation+@"\htdocs\bin\SINCSettings.php");
                    Process proc = Process.Start(startInfo);

                    // ReadToEnd blocks until the script closes the stream, and WaitForExit then
                    // makes ExitCode readable.
                    output = proc.StandardOutput.ReadToEnd();
                    error = proc.StandardError.ReadToEnd();
                    proc.WaitForExit();
                    if (proc.ExitCode == 0)
                    { 
                        if (string.IsNullOrEmpty(error))
                        {
                            if (string.IsNullOrEmpty(output)){
                            }
                            else{
                                string[] protoHost = output.Trim().Split(':');
                                if (protoHost.Length == 3)
                                {
                                    sincProto = protoHost[0];
                                    sincHost = protoHost[1].Substring(2);
                                    sincPort = protoHost[2];
                                    Console.WriteLine(string.Format("proto : {0} , host : {1}, port : {2}",sincProto,sincHost,sincPort));
                                }
                                else
                                {
                                    Console.WriteLine("not a valid url");
                                }
                            }
                        }
                        else
                        {
                            Console.WriteLine(string.Format(error));
                        }
                    }
                    else
                    {
                        Console.WriteLine(string.Format("Process has exited with code {0}", proc.ExitCode));
                    }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("Error Occurred : {0}", ex.Message));
            }
        }
        public static string SINCUri
        {
            get
            {
                if (!String.IsNullOrEmpty(sincProto) && !String.IsNullOrEmpty(sincHost) && !String.IsNullOrEmpty(sincPort))
                    return sincProto + "://" + sincHost + ":" + sincPort;
                return "http://127.0.0.1/";
            }
        }
    }
}
