/*
 * Fetches a page with an HTTP GET that carries a Basic Authorization header, and reports whether
 * the status was 200.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace SoldeRa.Utilities
{
    /// <summary>
    /// Plain HTTP GET with Basic credentials.
    /// </summary>
    public class HttpRequest
    {
        public enum Responses { Unknown, Success }

        /// <summary>
        /// Gives the body and Success on status 200; anything else gives "" and Unknown.
        /// </summary>
        public string requestPage(out Responses response, string url, string user, string password)
        {
            response = Responses.Unknown;
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                // Credentials are joined as user:password in UTF-8 and Base64 encoded; user a with
                // password b gives Basic YTpi.
                request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password));
                using (HttpWebResponse http_response = (HttpWebResponse)request.GetResponse())
                using (StreamReader reader = new StreamReader(http_response.GetResponseStream()))
                {
                    string body = reader.ReadToEnd();
                    // The body is read before the status check but is dropped unless the status is
                    // 200.
                    if (http_response.StatusCode == HttpStatusCode.OK)
                    {
                        response = Responses.Success;
                        return body;
                    }
                }
            }
            catch (Exception)
            {
            }
            // Reached on a non-200 status or on any exception, such as a bad url, a failed
            // connection or the WebException that GetResponse throws for an error status.
            return "";
        }
    }
}
