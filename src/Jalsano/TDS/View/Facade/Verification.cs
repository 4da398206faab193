using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;

namespace Jalsano.TDS.View.Facade
{
    /// <summary>
    /// Challan (CIN) verification with the verification server. Each value of the query is
    /// encoded with EncryptRCIInfo, which the server reverses.
    /// </summary>
    public static class Verification
    {
        private const string ServerAddress = "http://challanverify.example/";

        /// <summary>
        /// The customer id of this installation, from the settings.
        /// </summary>
        public static string CustInfo
        {
            get { return ConfigurationManager.AppSettings["CustomerID"] ?? string.Empty; }
        }

        /// <summary>
        /// True when the verification server answers at all.
        /// </summary>
        public static bool IsConnectionAvailable()
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(ServerAddress);
                request.Method = "HEAD";
                request.Timeout = 10000;
                using (request.GetResponse())
                {
                    return true;
                }
            }
            catch (WebException ex)
            {
                return ex.Response != null;
            }
        }

        /// <summary>
        /// The value's UTF-8 bytes, reversed, as URL-safe base 64.
        /// </summary>
        public static string EncryptRCIInfo(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            Array.Reverse(bytes);
            return Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        /// <summary>
        /// The body of the server's answer, or "EXCEPTION" when the request fails.
        /// </summary>
        public static string GetResultFromServer(string url, string method)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = method.ToUpperInvariant();
                request.Timeout = 30000;
                if (request.Method == "POST")
                {
                    request.ContentLength = 0;
                }
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    return reader.ReadToEnd().Trim();
                }
            }
            catch (WebException)
            {
                return "EXCEPTION";
            }
        }
    }
}
