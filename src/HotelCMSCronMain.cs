/*
 * Runs as a one-shot console job. It posts empty bodies to two endpoints on the server whose base
 * URL SINCUrl works out, then starts a batch script from the install folder with the install path
 * as its quoted argument. Any exception is caught and only its message is printed, so a failed
 * request skips the steps after it.
 */
using System;
using System.Diagnostics;
namespace HotelCMSCron
{
	class HotelCMSCron
	{
		static void Main(string[] args)
		{
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                
                // The first use of SINCUri runs the SINCUrl static constructor, which runs the PHP
                // settings script before any request goes out.
                SincCallerClass.call(SINCUrl.SINCUri +
                    "/weatherDetails/processWeatherForecast", "");
                Console.WriteLine(SINCUrl.SINCUri);
                SincCallerClass.call(SINCUrl.SINCUri +
                    "/flightDetails/processFlightData", "");

                //To avoid CMD is visible
                startInfo.CreateNoWindow = true;
                startInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                
                //EPG
                startInfo.FileName = SINCRegistry.readRegistry() + "\\htdocs\\data\\epgxml\\epgConvertor.bat";
                startInfo.Arguments = "\"" + SINCRegistry.readRegistry() + "\"";
                
                // Process.Start does not wait for the script, so the program can finish while the
                // script still runs.
                System.Diagnostics.Process.Start(startInfo);

                Console.WriteLine("console finish");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            } 
		}
	}

}
