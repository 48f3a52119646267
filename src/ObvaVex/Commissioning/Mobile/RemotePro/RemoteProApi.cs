/*
 * Logs into a named portal over HTTPS by posting the credentials as a form. It keeps the cookies
 * the server set for the login URI in Cookies, so callers can reuse them. Each instance is bound
 * to one portal path, fixed in the constructor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace ObvaVex.Commissioning.Mobile.RemotePro
{
    public class RemoteProApi
    {
        /// <summary>
        /// Becomes "/" + portalName in the constructor and is placed between the base URL and the
        /// login path.
        /// </summary>
        private string PORTAL = "";
        private const string LOGIN = "/login";
        private const int DEFAULT_TIMEOUT = 60000;

        private static string BASE_URL_RemotePro => $"https://demo.portal.example";

        public List<Cookie> Cookies { get; set; }

        public RemoteProApi(string portalName)
        {
            PORTAL = $"/{portalName}";
        }

        /// <summary>
        /// Cookies is replaced only when SendAsync completes. After an exception it keeps its
        /// previous value, which is null on a fresh instance.
        /// </summary>
        public async Task<HttpResponseMessage> PostRemoteProLogin(string username, string password)
        {
            var cookies = new CookieContainer();
            var handler = new HttpClientHandler();
            handler.CookieContainer = cookies;
            var client = new HttpClient(handler)
            {
                Timeout = System.TimeSpan.FromMilliseconds(DEFAULT_TIMEOUT)
            };
            var method = new HttpMethod("POST");
            var uri = new System.Uri($"{BASE_URL_RemotePro}{PORTAL}{LOGIN}");
            var message = new HttpRequestMessage(method, uri)
            {
                Content = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "username", username },
                    { "password", password },
                }),
            };

            try
            {
                var response = await client.SendAsync(message, HttpCompletionOption.ResponseContentRead);
                // GetCookies(uri) returns only the cookies that the container would send back to
                // this login URI.
                Cookies = cookies.GetCookies(uri).Cast<Cookie>().ToList();

                return response;
            }
            catch
            {
                // A timeout, after 60 s, or any other send failure becomes a bare 409 Conflict.
                return new HttpResponseMessage(HttpStatusCode.Conflict);
            }
            finally
            {
                // The request and the client are disposed here. The returned response stays
                // readable because ResponseContentRead buffered its body before SendAsync
                // returned.
                message.Dispose();
                client.Dispose();
            }
        }
    }
}
