using System;
using System.Net;
using System.Text;
using System.IO;
namespace HotelCMSCron
{
	class SincWebClient : WebClient
	{
		public HttpWebRequest makeWebRequest(Uri uri, string postData)
		{
			// The cast only holds for http or https URIs.
			HttpWebRequest request = (HttpWebRequest) base.GetWebRequest(uri);

			request.Method = "POST"; 
	        request.ContentType = "application/x-www-form-urlencode"; 

			// Create POST data and convert it to a byte array.
			byte[] byteArray = Encoding.UTF8.GetBytes(postData);

			// Content length is the UTF-8 byte count, so a character like "é" counts as two.
			request.ContentLength = byteArray.Length; 
			// Add the post data to the web request
			using (Stream postStream = request.GetRequestStream())
			{
				postStream.Write(byteArray, 0, byteArray.Length);
			}

			//Timeout for 5 minutes
			request.Timeout = 300000;
			// The body is already written, so callers only fetch the response.
			return request; 
		}
	}
}
