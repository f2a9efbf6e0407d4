using System;
using System.Net;
using System.Diagnostics;
namespace HotelCMSCron
{
	class HotelCMSCron
	{
		static void Main(string[] args)
		{
            try
            {
                WebClient client = new WebClient();
                WebClient client2 = new WebClient();
                ProcessStartInfo Proc = new ProcessStartInfo();
                
                SincCallerClass.call(SINCUrl.SINCUri +
                    "/weatherDetails/processWeatherForecast", "");
                Console.WriteLine(SINCUrl.SINCUri);
                SincCallerClass.call(SINCUrl.SINCUri +
                    "/flightDetails/processFlightData", "");

                //To avoid CMD is visible
                Proc.CreateNoWindow = true;
                Proc.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                
                //EPG
                Proc.FileName = SINCRegistry.readRegistry() + "\\htdocs\\data\\epgxml\\epgConvertor.bat";
                Proc.Arguments = "\"" + SINCRegistry.readRegistry() + "\"";
                
                System.Diagnostics.Process.Start(Proc);

                Console.WriteLine("console finish");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            } 
		}
	}

}
