/*
 * Wraps each call to the cloud service in a static async method that builds one
 * HttpRequestMessage, sends it, and hands the raw HttpResponseMessage back for the caller to check
 * and parse into the Definitions types. The two token calls obtain a bearer token, which the
 * tenant-scoped calls then take as their token argument. Those tenant calls address the tenant as
 * a host name, while device, model and log calls go to a configured base URL and mostly carry no
 * token. Every method makes a new HttpClient over one shared handler, so connections are pooled
 * across calls. Any exception during sending becomes a locally built 409 Conflict response instead
 * of propagating.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using ObvaVex.Commissioning.Mobile.Utils;
using ObvaVex.Utils;

namespace ObvaVex.Commissioning.Mobile.Welsalia
{
    public static class WelsaliaAPI
    {

        /// <summary>
        /// The setting is read on every call, so a change takes effect on the next request. A null
        /// setting falls back to the fixed gateway address.
        /// </summary>
        static string BASE_URL_Welsalia
        {
            get
            {
                return ApplicationSettings.WelsaliaBaseURL ?? "https://gateway.cloudservice.example/api";
            }
        }

        /// <summary>
        /// The Tera base URL is kept separately from the Welsalia one, so the two can point at
        /// different hosts. It has the same null fallback.
        /// </summary>
        static string BASE_URL_Tera
        {
            get
            {
                return ApplicationSettings.TeraBaseURL ?? "https://gateway.cloudservice.example/api";
            }
        }

        /// <summary>
        /// These fragments are appended directly after a base URL or a tenant host, so each starts
        /// with "/" and none ends with one.
        /// </summary>
        const string AUTH_TOKEN = "/auth/token";
        const string DEVICES = "/devices";
        const string MODELS = "/models";
        const string LOGS = "/fieldlogs";
        const string OEMS = "/api/oems";
        const string USERS = "/api/users";
        const string TERA_PLANTS = "/api/tera/plants";
        const string PLANTS = "/api/plants";
        const string METRICS = "/metrics";
        const string VALUE = "/value";
        const string VALUES = "/values";
        const string PLANT = "/plant";

        const string AUTHENTICATION_HEADER_SCHEME = "Bearer";
        const string MimeTypeJson = "application/json";
        const string MimeTypeXml = "application/xml";
        /// <summary>
        /// Only the methods that set Timeout use this value. The others keep HttpClient's default
        /// of 100 seconds.
        /// </summary>
        const int DEFAULT_TIMEOUT = 60000; // 60 seconds in ms

        /// <summary>
        /// Cookies are off, so no cookie from one reply is sent with later requests; authentication
        /// travels only in the bearer header.
        /// </summary>
        static readonly HttpClientHandler sharedHandler = new HttpClientHandler() { UseCookies = false };

        #region  welsalia tenant

        /// <summary>
        /// Posts the tenant, user name and password as one JSON object to the Welsalia auth
        /// endpoint. A successful body can be read as a TokenResponse, whose Token is the value
        /// later calls take as token.
        /// </summary>
        public static async System.Threading.Tasks.Task<HttpResponseMessage> PostWelsaliaToken(string tenant, string name, string password)
        {
            // Passing false for disposeHandler keeps sharedHandler alive when this client goes
            // away, which matters because every method reuses that handler.
            HttpClient httpClient = new HttpClient(sharedHandler, false)
            {
                Timeout = TimeSpan.FromMilliseconds(DEFAULT_TIMEOUT)
            };

            HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Post, BASE_URL_Welsalia + AUTH_TOKEN)
            {
                Content = new StringContent((new { tenant, name, password }).ToJson(), Encoding.UTF8, MimeTypeJson)
            };

            try
            {
                // ResponseContentRead buffers the whole body before returning, so the timeout
                // covers the download too and the caller can read the content without further
                // network waits.
                return await httpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseContentRead);
            }
            catch
            {
                // Any failure, such as a timeout, a name lookup error or a refused connection, is
                // reported as an empty 409 response. Callers therefore check the status code
                // instead of catching exceptions.
                return new HttpResponseMessage(HttpStatusCode.Conflict);
            }
        }

        #endregion

        #region tera tenant

        /// <summary>
        /// Sends the same request as PostWelsaliaToken, but to the Tera base URL.
        /// </summary>
        public static async System.Threading.Tasks.Task<HttpResponseMessage> PostTeraToken(string tenant, string name, string password)
        {
            HttpClient httpClient = new HttpClient(sharedHandler, false)
            {
                Timeout = TimeSpan.FromMilliseconds(DEFAULT_TIMEOUT)
            };

            HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Post, BASE_URL_Tera + AUTH_TOKEN)
            {
                Content = new StringContent((new { tenant, name, password }).ToJson(), Encoding.UTF8, MimeTypeJson)
            };

            try
            {
                return await httpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseContentRead);
            }
            catch
            {
                return new HttpResponseMessage(HttpStatusCode.Conflict);
            }
        }

        #endregion

        #region users

        /// <summary>
        /// Fetches one user from the tenant's own host using a bearer token; the body can be read
        /// as a UserResponse.
        /// </summary>
        public static async System.Threading.Tasks.Task<HttpResponseMessage> GetUser(string token, string tenant, string name)
        {
            HttpClient httpClient = new HttpClient(sharedHandler, false)
            {
                Timeout = TimeSpan.FromMilliseconds(DEFAULT_TIMEOUT)
            };

            // The tenant is inserted as the host without escaping, while the name is escaped. For
            // example, "j doe" becomes "j%20doe", and a name containing "/" stays a single path
            // segment.
            HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Get, $@"https://{tenant}{USERS}/{Uri.EscapeDataString(name)}");
            httpRequest.Headers.Authorization = new AuthenticationHeaderValue(AUTHENTICATION_HEADER_SCHEME, token);

            try
            {
                return await httpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseContentRead);
            }
            catch
            {
                return new HttpResponseMessage(HttpStatusCode.Conflict);
            }
        }
        #endregion

        #region Devices

        /// <summary>
        /// HEAD returns only the status and headers, so this is a status check on device id that
        /// carries no body. With ResponseHeadersRead the call returns as soon as the headers
        /// arrive.
        /// </summary>
        public static async System.Threading.Tasks.Task<HttpResponseMessage> HeadDevice(UInt64 id)
        {
            HttpClient httpClient = new HttpClient(sharedHandler, false)
            {
                Timeout = TimeSpan.FromMilliseconds(DEFAULT_TIMEOUT)
            };

            HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Head, $"{BASE_URL_Welsalia}{DEVICES}/{id}");

            try
            {
                return await httpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseHeadersRead);
            }
            catch
            {
                return new HttpResponseMessage(HttpStatusCode.Conflict);
            }
        }


        /// <summary>
        /// Uses the same URL as HeadDevice, but as a GET with a buffered body and no token.
        /// </summary>
        public static async System.Threading.Tasks.Task<HttpResponseMessage> GetDevice(UInt64 id)
        {
            HttpClient httpClient = new HttpClient(sharedHandler, false)
            {
                Timeout = TimeSpan.FromMilliseconds(DEFAULT_TIMEOUT)
            };

            HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Get, $"{BASE_URL_Welsalia}{DEVICES}/{id}");

            try
            {
                return await httpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseContentRead);
            }
            catch
            {
                return new HttpResponseMessage(HttpStatusCode.Conflict);
            }
        }

        /// <summary>
        /// Registers device id under name. The JSON body always includes the same fixed location
        /// object, with latitude 90.0 and longitude 0.0, whatever device is sent. No Timeout is set
        /// here, so the 100-second default applies.
        /// </summary>
        public static async System.Threading.Tasks.Task<HttpResponseMessage> PostDevice(string token, UInt64 id, string name)
        {
            HttpClient httpClient = new HttpClient(sharedHandler, false);

            HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Post, BASE_URL_Welsalia + DEVICES)
            {
                Content = new StringContent((new { id, name, location = new { address_line = "Santa Claus road 1", city = "Santa Claus village", country = "North Pole", state = "Polar Circle", zip = "55555", administrative_area = "Polar Circle", latitude = 90.0, longitude = 0.0 } }).ToJson(), Encoding.UTF8, MimeTypeJson)
            };

            httpRequest.Headers.Authorization = new AuthenticationHeaderValue(AUTHENTICATION_HEADER_SCHEME, token);

            try
            {
                // ResponseHeadersRead returns once the headers arrive; any body is read later from
                // the returned response.
                return await httpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseHeadersRead);
            }
            catch
            {
                return new HttpResponseMessage(HttpStatusCode.Conflict);
            }
        }


        /// <summary>
        /// Links device id to a plant by posting {"code": ...} to /devices/{id}/plant, the same
        /// resource GetDevicePlant reads.
        /// </summary>
        public static async System.Threading.Tasks.Task<HttpResponseMessage> PostDevicePlant(string token, UInt64 id, string code)
        {
            HttpClient httpClient = new HttpClient(sharedHandler, false);

            HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Post, $"{BASE_URL_Welsalia}{DEVICES}/{id}{PLANT}")
            {
                Content = new StringContent((new { code }).ToJson(), Encoding.UTF8, MimeTypeJson)
            };

            httpRequest.Headers.Authorization = new AuthenticationHeaderValue(AUTHENTICATION_HEADER_SCHEME, token);

            try
            {
                return await httpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseHeadersRead);
            }
            catch
            {
                return new HttpResponseMessage(HttpStatusCode.Conflict);
            }
        }


        /// <summary>
        /// Reads the plant link of device id. Only the headers are awaited, so the body has to be
        /// read from the returned response afterwards.
        /// </summary>
        public static async System.Threading.Tasks.Task<HttpResponseMessage> GetDevicePlant(string token, UInt64 id)
        {
            HttpClient httpClient = new HttpClient(sharedHandler, false);

            HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Get, $"{BASE_URL_Welsalia}{DEVICES}/{id}{PLANT}");

            httpRequest.Headers.Authorization = new AuthenticationHeaderValue(AUTHENTICATION_HEADER_SCHEME, token);

            try
            {
                return await httpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseHeadersRead);
            }
            catch
            {
                return new HttpResponseMessage(HttpStatusCode.Conflict);
            }
        }

        /// <summary>
        /// new HttpMethod("PATCH") sends the verb by name. The body carries id next to the new
        /// name, and no token is attached.
        /// </summary>
        public static async System.Threading.Tasks.Task<HttpResponseMessage> PatchDevice(UInt64 id, string name)
        {
            HttpClient httpClient = new HttpClient(sharedHandler, false);

            HttpRequestMessage httpRequest = new HttpRequestMessage(new HttpMethod("PATCH"), $"{BASE_URL_Welsalia}{DEVICES}/{id}")
            {
                Content = new StringContent((new { id, name }).ToJson(), Encoding.UTF8, MimeTypeJson)
            };

            try
            {
                return await httpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseHeadersRead);
            }
            catch
            {
                return new HttpResponseMessage(HttpStatusCode.Conflict);
            }
        }
        #endregion

        #region  Misc

        /// <summary>
        /// Looks up a model under the key "{projectGuid}:{crc}", the same string PostModel sends as
        /// hash, so both methods agree on which model a key names.
        /// </summary>
        public static async System.Threading.Tasks.Task<HttpResponseMessage> HeadModel(string projectGuid, string crc)
        {
            HttpClient httpClient = new HttpClient(sharedHandler, false)
            {
                Timeout = TimeSpan.FromMilliseconds(DEFAULT_TIMEOUT)
            };
            HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Head, $"{BASE_URL_Welsalia}/models/{projectGuid}:{crc}");

            try
            {
                return await httpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseHeadersRead);
            }
            catch
            {
                return new HttpResponseMessage(HttpStatusCode.Conflict);
            }
        }


        /// <summary>
        /// Uploads the model and language files as Base64 strings inside one JSON body. Base64
        /// grows data by about a third, so 3 MB of model bytes become about 4 MB of text. A null
        /// byte array makes Convert throw before the try, so that exception reaches the caller
        /// instead of becoming a 409.
        /// </summary>
        public static async System.Threading.Tasks.Task<HttpResponseMessage> PostModel(string projectGuid, string crc, byte[] modelBytes, byte[] langBytes)
        {
            HttpClient httpClient = new HttpClient(sharedHandler, false);

            HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Post, BASE_URL_Welsalia + MODELS);

            string hash = projectGuid + ":" + crc;
            string file = Convert.ToBase64String(modelBytes);
            string lang = Convert.ToBase64String(langBytes);

            httpRequest.Content = new StringContent((new { hash, file, lang }).ToJson(), Encoding.UTF8, MimeTypeJson);

            try
            {
                return await httpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseHeadersRead);
            }
            catch
            {
                return new HttpResponseMessage(HttpStatusCode.Conflict);
            }
        }


        /// <summary>
        /// The logs string is sent unchanged and labelled application/json; nothing here parses or
        /// checks it.
        /// </summary>
        public static async System.Threading.Tasks.Task<HttpResponseMessage> PostLogs(UInt64 id, string logs)
        {
            HttpClient httpClient = new HttpClient(sharedHandler, false);

            HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Post, BASE_URL_Welsalia + LOGS)
            {
                Content = new StringContent(logs, Encoding.UTF8, MimeTypeJson)
            };

            try
            {
                return await httpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseHeadersRead);
            }
            catch
            {
                return new HttpResponseMessage(HttpStatusCode.Conflict);
            }
        }

        #endregion

        #region plants

        /// <summary>
        /// Lists the tenant's plants in one request. The size query is UInt32.MaxValue, which is
        /// written as size=4294967295, so the reply can hold every item without a paging loop. It
        /// can be read as a CustomResponse list.
        /// </summary>
        public static async System.Threading.Tasks.Task<HttpResponseMessage> GetPlants(string token, string tenant)
        {
            HttpClient httpClient = new HttpClient(sharedHandler, false);
            HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Get, $@"https://{tenant}{PLANTS}?size={UInt32.MaxValue}");
            httpRequest.Headers.Authorization = new AuthenticationHeaderValue(AUTHENTICATION_HEADER_SCHEME, token);

            try
            {
                return await httpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseContentRead);
            }
            catch
            {
                return new HttpResponseMessage(HttpStatusCode.Conflict);
            }
        }
        #endregion

        #region tera plants

        /// <summary>
        /// Works like GetPlants but under /api/tera/plants, the same path that the plant argument
        /// of the calls below is appended to.
        /// </summary>
        public static async System.Threading.Tasks.Task<HttpResponseMessage> GetTeraPlants(string token, string tenant)
        {
            HttpClient httpClient = new HttpClient(sharedHandler, false);
            HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Get, $@"https://{tenant}{TERA_PLANTS}?size={UInt32.MaxValue}");
            httpRequest.Headers.Authorization = new AuthenticationHeaderValue(AUTHENTICATION_HEADER_SCHEME, token);

            try
            {
                return await httpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseContentRead);
            }
            catch
            {
                return new HttpResponseMessage(HttpStatusCode.Conflict);
            }
        }


        /// <summary>
        /// Lists the devices of one plant. The plant id is escaped so that reserved characters stay
        /// inside one path segment; the tenant host is not escaped.
        /// </summary>
        public static async System.Threading.Tasks.Task<HttpResponseMessage> GetDevices(string token, string tenant, string plant)
        {
            HttpClient httpClient = new HttpClient(sharedHandler, false);
            HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Get, $@"https://{tenant}{TERA_PLANTS}/{Uri.EscapeDataString(plant)}{DEVICES}?size={UInt32.MaxValue}");
            httpRequest.Headers.Authorization = new AuthenticationHeaderValue(AUTHENTICATION_HEADER_SCHEME, token);

            try
            {
                return await httpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseContentRead);
            }
            catch
            {
                return new HttpResponseMessage(HttpStatusCode.Conflict);
            }
        }


        /// <summary>
        /// Models and metrics of a device are listed at sibling paths under
        /// /api/tera/plants/{plant}/devices/{device}. Each asks for every item in one page.
        /// </summary>
        public static async System.Threading.Tasks.Task<HttpResponseMessage> GetModels(string token, string tenant, string plant, string device)
        {
            HttpClient httpClient = new HttpClient(sharedHandler, false);
            HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Get, $@"https://{tenant}{TERA_PLANTS}/{Uri.EscapeDataString(plant)}{DEVICES}/{Uri.EscapeDataString(device)}{MODELS}?size={UInt32.MaxValue}");
            httpRequest.Headers.Authorization = new AuthenticationHeaderValue(AUTHENTICATION_HEADER_SCHEME, token);

            try
            {
                return await httpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseContentRead);
            }
            catch
            {
                return new HttpResponseMessage(HttpStatusCode.Conflict);
            }
        }


        public static async System.Threading.Tasks.Task<HttpResponseMessage> GetMetrics(string token, string tenant, string plant, string device)
        {
            HttpClient httpClient = new HttpClient(sharedHandler, false);
            HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Get, $@"https://{tenant}{TERA_PLANTS}/{Uri.EscapeDataString(plant)}{DEVICES}/{Uri.EscapeDataString(device)}{METRICS}?size={UInt32.MaxValue}");
            httpRequest.Headers.Authorization = new AuthenticationHeaderValue(AUTHENTICATION_HEADER_SCHEME, token);

            try
            {
                return await httpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseContentRead);
            }
            catch
            {
                return new HttpResponseMessage(HttpStatusCode.Conflict);
            }
        }


        /// <summary>
        /// Reads the current value of one metric. The path is written out literally instead of
        /// built from TERA_PLANTS, DEVICES and METRICS, so changing those constants does not change
        /// this URL.
        /// </summary>
        public static async System.Threading.Tasks.Task<HttpResponseMessage> GetMetric(string token, string tenant, string plant, string device, string metric)
        {
            HttpClient httpClient = new HttpClient(sharedHandler, false)
            {
                Timeout = TimeSpan.FromMilliseconds(DEFAULT_TIMEOUT)
            };

            HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Get, $@"https://{tenant}/api/tera/plants/{Uri.EscapeDataString(plant)}/devices/{Uri.EscapeDataString(device)}/metrics/{Uri.EscapeDataString(metric)}{VALUE}");
            httpRequest.Headers.Authorization = new AuthenticationHeaderValue(AUTHENTICATION_HEADER_SCHEME, token);

            try
            {
                return await httpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseContentRead);
            }
            catch
            {
                return new HttpResponseMessage(HttpStatusCode.Conflict);
            }
        }


        public static async System.Threading.Tasks.Task<HttpResponseMessage> GetValues(string token, string tenant, string plant, string device, string[] metrics)
        {
            // DEFAULT_TIMEOUT * 7.5 gives 450000 ms, which is 7.5 minutes, for reading many
            // metrics in one call; the double product is passed straight to FromMilliseconds.
            HttpClient httpClient = new HttpClient(sharedHandler, false)
            {
                Timeout = TimeSpan.FromMilliseconds(DEFAULT_TIMEOUT * 7.5)
            };

            // Each metric id becomes an object with an id field inside a metrics array. For
            // example, ["a","b"] is sent as {"metrics":[{"id":"a"},{"id":"b"}]}. A null metrics
            // array throws here, before the try, so it is not turned into a 409.
            HttpRequestMessage httpRequest = new HttpRequestMessage(new HttpMethod("PATCH"), $@"https://{tenant}/api/tera/plants/{Uri.EscapeDataString(plant)}/devices/{Uri.EscapeDataString(device)}{VALUES}")
            {
                Content = new StringContent((new { metrics = metrics.Select(m => new { id = m }).ToArray() }).ToJson(), Encoding.UTF8, MimeTypeJson)
            };

            httpRequest.Headers.Authorization = new AuthenticationHeaderValue(AUTHENTICATION_HEADER_SCHEME, token);

            try
            {
                return await httpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseContentRead);
            }
            catch
            {
                return new HttpResponseMessage(HttpStatusCode.Conflict);
            }
        }


        /// <summary>
        /// Writes one metric value as {"value": ...}. Because value is typed object, its JSON form
        /// follows the runtime type: 21.5 is sent as a number and "21.5" as a string.
        /// </summary>
        public static async System.Threading.Tasks.Task<HttpResponseMessage> PatchMetric(string token, string tenant, string plant, string device, string metric, object value)
        {
            HttpClient httpClient = new HttpClient(sharedHandler, false)
            {
                Timeout = TimeSpan.FromMilliseconds(DEFAULT_TIMEOUT)
            };

            HttpRequestMessage httpRequest = new HttpRequestMessage(new HttpMethod("PATCH"), $@"https://{tenant}/api/tera/plants/{Uri.EscapeDataString(plant)}/devices/{Uri.EscapeDataString(device)}/metrics/{Uri.EscapeDataString(metric)}{VALUE}")
            {
                Content = new StringContent(new { value }.ToJson(), Encoding.UTF8, MimeTypeJson)
            };

            httpRequest.Headers.Authorization = new AuthenticationHeaderValue(AUTHENTICATION_HEADER_SCHEME, token);

            try
            {
                return await httpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseHeadersRead);
            }
            catch
            {
                return new HttpResponseMessage(HttpStatusCode.Conflict);
            }
        }

        #endregion
    }
}
