using System;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;

namespace ObvaVex.Commissioning.Mobile.Pgdx
{
    public static class PgdxApi
    {

        #region Constants

        private const string HTTP_METHOD_POST = "POST";
        private const string HTTP_METHOD_HEAD = "HEAD";
        private const string HTTP_METHOD_GET = "GET";
        private const string HTTP_METHOD_PUT = "PUT";
        private const string HTTP_METHOD_PATCH = "PATCH";

        /// <summary>
        /// The group name used by every group call when the caller passes none.
        /// </summary>
        private const string DEFAULT_GROUP_NAME = "AppGrp";

        #endregion


        #region Methods

        /// <summary>
        /// Falls back to the default-user login only when both name and password are blank. If only
        /// one is blank, both still go into the query, so neither may be null.
        /// </summary>
        public static async Task<HttpResponseMessage> GetToken(string ip, string name, string password)
        {

            if (string.IsNullOrWhiteSpace(name) && string.IsNullOrWhiteSpace(password))
            {
                return await GetToken(ip);
            }


            // The client is disposed when the method returns. ResponseContentRead buffers the body
            // before SendAsync completes, so the returned content stays readable afterwards.
            using var client = new HttpClient()
            {
                Timeout = TimeSpan.FromMilliseconds(3000)
            };

            var method = new HttpMethod(HTTP_METHOD_GET);
            // EscapeDataString encodes reserved characters, so a password such as "a&b=c" arrives
            // as "a%26b%3Dc" and cannot split the query string.
            var uri = new Uri($"http://{ip}/cgi/login?username={Uri.EscapeDataString(name)}&password={Uri.EscapeDataString(password)}");
            
            var message = new HttpRequestMessage(method, uri);

            try
            {
                return await client.SendAsync(message, HttpCompletionOption.ResponseContentRead);
            }
            catch
            {
                // Any exception from SendAsync, including a timeout after 3000 ms, becomes a bare
                // 409 with no content.
                return new HttpResponseMessage(HttpStatusCode.Conflict);
            }
        }

        /// <summary>
        /// A login with no credentials, against the device's default-user endpoint.
        /// </summary>
        public static async Task<HttpResponseMessage> GetToken(string ip)
        {

            using var client = new HttpClient()
            {
                Timeout = TimeSpan.FromMilliseconds(3000)
            };

            var method = new HttpMethod(HTTP_METHOD_GET);
            var uri = new Uri($"http://{ip}/cgi/loginDefaultUser");
            var message = new HttpRequestMessage(method, uri);

            try
            {
                return await client.SendAsync(message, HttpCompletionOption.ResponseContentRead);
            }
            catch
            {
                return new HttpResponseMessage(HttpStatusCode.Conflict);
            }
        }

        /// <summary>
        /// Uses a 1-second timeout and sends no token cookie.
        /// </summary>
        public static async Task<HttpResponseMessage> Logout(string ip)
        {

            using var client = new HttpClient()
            {
                Timeout = TimeSpan.FromMilliseconds(1000)
            };

            var method = new HttpMethod(HTTP_METHOD_GET);
            var uri = new Uri($"http://{ip}/cgi/logout");
            var message = new HttpRequestMessage(method, uri);
            try
            {
                return await client.SendAsync(message, HttpCompletionOption.ResponseContentRead);
            }
            catch
            {
                return new HttpResponseMessage(HttpStatusCode.Conflict);
            }
        }

        /// <summary>
        /// The token travels only as a cookie in the handler's container. Adding it for the request
        /// URI makes the container send it with this request. The query n=1/gr1 names a single
        /// group.
        /// </summary>
        public static async Task<HttpResponseMessage> ActivateGroup(string ip, string token, string groupName = DEFAULT_GROUP_NAME)
        {

            var cookies = new CookieContainer();
            var handler = new HttpClientHandler();
            handler.CookieContainer = cookies;
            using var client = new HttpClient(handler)
            {
                Timeout = TimeSpan.FromMilliseconds(3000)
            };

            var method = new HttpMethod(HTTP_METHOD_GET);
            // EscapeUriString leaves reserved characters such as '&' and '=' unescaped, unlike the
            // EscapeDataString used for the credentials.
            var uri = new Uri($"http://{ip}/cgi/activateGroups?n=1&gr1={Uri.EscapeUriString(groupName)}");
            var message = new HttpRequestMessage(method, uri);

            // With a null token, the request is sent with no cookie at all.
            if (token != null)
            {
                cookies.Add(uri, new Cookie("IDALToken", token));
            }

            try
            {
                return await client.SendAsync(message, HttpCompletionOption.ResponseContentRead);
            }
            catch
            {
                return new HttpResponseMessage(HttpStatusCode.Conflict);
            }
        }

        /// <summary>
        /// The counterpart of ActivateGroup, with the same query shape and cookie handling but a
        /// 1-second timeout.
        /// </summary>
        public static async Task<HttpResponseMessage> DeactivateGroup(string ip, string token, string groupName = DEFAULT_GROUP_NAME)
        {

            var cookies = new CookieContainer();
            var handler = new HttpClientHandler();
            handler.CookieContainer = cookies;
            using var client = new HttpClient(handler)
            {
                Timeout = TimeSpan.FromMilliseconds(1000)
            };

            var method = new HttpMethod(HTTP_METHOD_GET);
            var uri = new Uri($"http://{ip}/cgi/deactivateGroups?n=1&gr1={Uri.EscapeUriString(groupName)}");
            var message = new HttpRequestMessage(method, uri);

            if (token != null)
            {
                cookies.Add(uri, new Cookie("IDALToken", token));
            }

            try
            {
                return await client.SendAsync(message, HttpCompletionOption.ResponseContentRead);
            }
            catch
            {
                return new HttpResponseMessage(HttpStatusCode.Conflict);
            }
        }

        /// <summary>
        /// This call has the longest timeout, 120 s. The query asks for five fields for each
        /// parameter in the group: comment, type, name, accessMode and URI.
        /// </summary>
        public static async Task<HttpResponseMessage> GetParametersMetadata(string ip, string token, string groupName = DEFAULT_GROUP_NAME)
        {

            var cookies = new CookieContainer();
            var handler = new HttpClientHandler();
            handler.CookieContainer = cookies;
            using var client = new HttpClient(handler)
            {
                Timeout = TimeSpan.FromMilliseconds(120000)
            };

            var method = new HttpMethod(HTTP_METHOD_GET);
            var uri = new Uri($"http://{ip}/cgi/readGroupMetadata.json?&n=1&gr1={Uri.EscapeUriString(groupName)}&fn=5&f1=comment&f2=type&f3=name&f4=accessMode&f5=URI");
            var message = new HttpRequestMessage(method, uri);

            if (token != null)
            {
                cookies.Add(uri, new Cookie("IDALToken", token));
            }

            try
            {
                return await client.SendAsync(message, HttpCompletionOption.ResponseContentRead);
            }
            catch
            {
                return new HttpResponseMessage(HttpStatusCode.Conflict);
            }
        }

        /// <summary>
        /// Returns the whole group's current values in one response. PgdxManager deserializes it as
        /// gs → tgs and matches the entries by name.
        /// </summary>
        public static async Task<HttpResponseMessage> GetParametersValue(string ip, string token, string groupName = DEFAULT_GROUP_NAME)
        {

            var cookies = new CookieContainer();
            var handler = new HttpClientHandler();
            handler.CookieContainer = cookies;
            using var client = new HttpClient(handler)
            {
                Timeout = TimeSpan.FromMilliseconds(30000)
            };

            var method = new HttpMethod(HTTP_METHOD_GET);
            var uri = new Uri($"http://{ip}/cgi/readGroups.json?returnType=true&returnTS=false&n=1&gr1={Uri.EscapeUriString(groupName)}");
            var message = new HttpRequestMessage(method, uri);

            if (token != null)
            {
                cookies.Add(uri, new Cookie("IDALToken", token));
            }

            try
            {
                return await client.SendAsync(message, HttpCompletionOption.ResponseContentRead);
            }
            catch
            {
                return new HttpResponseMessage(HttpStatusCode.Conflict);
            }
        }

        /// <summary>
        /// The value is sent as value.ToString(), so it must be non-null. Its text follows the
        /// current culture, so a double 1.5 can be sent as "1,5". The tag name goes through
        /// EscapeUriString and the value through EscapeDataString.
        /// </summary>
        public static async Task<HttpResponseMessage> SetParameterValue(string ip, string token, string name, object value)
        {
            var cookies = new CookieContainer();
            var handler = new HttpClientHandler();
            handler.CookieContainer = cookies;
            using var client = new HttpClient(handler)
            {
                Timeout = TimeSpan.FromMilliseconds(3000)
            };

            var method = new HttpMethod(HTTP_METHOD_GET);
            var uri = new Uri($"http://{ip}/cgi/writeTags?returnValue=BOOL&n=1&t1={Uri.EscapeUriString(name)}&v1={Uri.EscapeDataString(value.ToString())}");
            var message = new HttpRequestMessage(method, uri);

            if (token != null)
            {
                cookies.Add(uri, new Cookie("IDALToken", token));
            }

            try
            {
                return await client.SendAsync(message, HttpCompletionOption.ResponseContentRead);
            }
            catch
            {
                return new HttpResponseMessage(HttpStatusCode.Conflict);
            }
        }

        /// <summary>
        /// Needs no token; asks for the projectName property.
        /// </summary>
        public static async Task<HttpResponseMessage> GetProjectName(string ip)
        {

            using var client = new HttpClient()
            {
                Timeout = TimeSpan.FromMilliseconds(3000)
            };

            var method = new HttpMethod(HTTP_METHOD_GET);
            var uri = new Uri($"http://{ip}/cgi/getProperties?n=1&it1=projectName");
            var message = new HttpRequestMessage(method, uri);

            try
            {
                return await client.SendAsync(message, HttpCompletionOption.ResponseContentRead);
            }
            catch
            {
                return new HttpResponseMessage(HttpStatusCode.Conflict);
            }
        }

        #endregion

    }
}
