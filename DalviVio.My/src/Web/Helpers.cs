using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace DalviVio.My.Web
{
    /// <summary>
    /// HTTP calls made by the workflow applications.
    /// </summary>
    public static class Helpers
    {
        private static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// Sends a request with Basic authentication (when a username is given) and the optional
        /// content, and returns the response whatever its status.
        /// </summary>
        public static HttpResponseMessage GetHttpResponseMessage(string url, HttpMethod method, string username, string password, HttpContent content = null)
        {
            var request = new HttpRequestMessage(method, url) { Content = content };
            if (!string.IsNullOrEmpty(username))
            {
                string credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + password));
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", credentials);
            }
            return Client.SendAsync(request).GetAwaiter().GetResult();
        }

        public static string GetResultAsString(HttpResponseMessage response)
        {
            return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
        }

        public static Stream GetResultAsStream(HttpResponseMessage response)
        {
            return response.Content.ReadAsStreamAsync().GetAwaiter().GetResult();
        }
    }
}
