/*
 * Sends POST requests through SincWebClient and accepts a server TLS certificate whose chain ends
 * at a CA certificate file loaded from the install folder. The static constructor stores the first
 * IPv4 address of the local host name and loads that CA. call sends only when an address is
 * stored, reads no response body and rethrows any exception.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.Security;
using System.IO;
using System.Security.Cryptography.X509Certificates;
namespace HotelCMSCron
{
	public class SincCallerClass
	{
		static string ipaddress;

		static X509Certificate2 sinc_ca;
        static SincCallerClass()
		{
			ipaddress = Dns.GetHostEntry(Dns.GetHostName()).AddressList.First(f => f.AddressFamily == AddressFamily.InterNetwork).ToString();
			sinc_ca = new X509Certificate2(SINCRegistry.readRegistry() + @"/Server/Apache/conf/ssl/hospitalitysolutionCA.cer");
		}
		public static void call (string url, string postData)
		{
			try{
				using (SincWebClient client = new SincWebClient())
				{
					if (!string.IsNullOrEmpty (ipaddress)) {
						Uri uri = new Uri(url);
						// The handler is added to the process-wide ServicePointManager on each
						// call, so it applies to every HTTPS request in the process.
						ServicePointManager.ServerCertificateValidationCallback += new RemoteCertificateValidationCallback(SincCallerClass.ValidateRemoteCertificate);
						using(WebResponse response = client.makeWebRequest(uri, postData).GetResponse() )
						{
							using (Stream stream = response.GetResponseStream ())
							using (StreamReader reader = new StreamReader(stream))
							{
							}
						}
					}
				}
			}catch(Exception ex){
				throw ex;
			}
		}
        static bool ValidateRemoteCertificate(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors policyErrors)
        {
            if (policyErrors == SslPolicyErrors.None)
            {
                return true;
            }
            bool certificateValid = false;
            X509Chain ch = new X509Chain();
            ch.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            ch.ChainPolicy.ExtraStore.Add(sinc_ca);
            ch.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority;
            // A host name mismatch is never accepted. Otherwise the chain is rebuilt with the
            // loaded CA in the extra store and unknown roots allowed. The certificate passes only
            // if the chain's last element has the same thumbprint as that CA, compared without
            // regard to case.
            if ((policyErrors & SslPolicyErrors.RemoteCertificateNameMismatch) == 0 && ch.Build((X509Certificate2)cert))
            {
                X509Certificate2 root = ch.ChainElements[ch.ChainElements.Count - 1].Certificate;
                certificateValid = string.Equals(root.Thumbprint, sinc_ca.Thumbprint, StringComparison.OrdinalIgnoreCase);
            }

            return (certificateValid);
        }
    }
}
