// Stand-in for the Welsalia/Tera cloud: the account, the JWTs it signs, and one plant with one device running the
// sample product, whose parameters are the device's metrics ("@" + name) with their values kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json.Linq;
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Targeting;

namespace Cloud
{
    public class CloudService
    {
        private const string PlantId = "Plant-1";
        private const string DeviceId = "Device-1";
        private static readonly TimeSpan TokenLifetime = TimeSpan.FromHours(1);

        /// <summary>A metric: the parameter it carries, its type as the cloud names it, its texts by language</summary>
        private class Metric
        {
            public ParameterInfo Parameter;
            public string Type;
            public Dictionary<string, string> Descriptions;
        }

        private readonly string user;
        private readonly string password;
        private readonly string[] tenants;
        private readonly byte[] signingKey = RandomNumberGenerator.GetBytes(32);
        private readonly ProductManifest manifest;
        private readonly CommissioningInfo info;
        private readonly Dictionary<string, Metric> metrics = new Dictionary<string, Metric>();
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private readonly Dictionary<ulong, string> deviceNames = new Dictionary<ulong, string>();

        public CloudService(string productFolder, string user, string password, string[] tenants)
        {
            this.user = user;
            this.password = password;
            this.tenants = tenants;
            manifest = ProductManifest.Load(Path.Combine(productFolder, WorkspacePathsProvider.MANIFEST_NAME));
            info = CommissioningInfo.Load(Directory.GetFiles(Path.Combine(productFolder, "package", "mem_layout"), "*.stc").First());
            var languages = Directory.GetFiles(Path.Combine(productFolder, "package", "localizations"), "*.sti18n")
                .SelectMany(path => InternationalizationData.Load(path)?.Languages ?? new LanguageData[0]).ToArray();

            foreach (ParameterInfo parameter in info.Parameters)
            {
                string id = "@" + parameter.Name;
                var metric = new Metric
                {
                    Parameter = parameter,
                    Type = parameter.DataKind == DataKind.BOOL ? "BOOL"
                         : (parameter.DataKind & DataKind.ANY_REAL) != 0 ? "REAL"
                         : (parameter.DataKind & DataKind.ANY_CHARS) != 0 ? "STRING"
                         : "INT",
                    Descriptions = languages.ToDictionary(language => language.Name,
                        language => language.Values?.FirstOrDefault(value => value.Name == parameter.Name)?.Text ?? parameter.Name)
                };
                metrics[id] = metric;
                values[id] = Convert(metric, JToken.FromObject(parameter.DefaultValue ?? string.Empty), true);
            }
        }

        #region Base URL: {base}/auth/token, {base}/devices/{id}

        public Response HandleBase(Request request)
        {
            string[] route = request.Segments;
            if (route.Length == 3 && route[0] == "api" && route[1] == "auth" && route[2] == "token" && request.Method == "POST")
            {
                var body = JObject.Parse(request.Body);
                string tenant = (string)body["tenant"];
                if (!tenants.Contains(tenant) || (string)body["name"] != user || (string)body["password"] != password)
                {
                    return new Response(401, new { error = "invalid credentials" });
                }
                return new Response(200, new { jwt = Sign(tenant, user) });
            }
            if (route.Length == 3 && route[0] == "api" && route[1] == "devices" && request.Method == "PATCH")
            {
                // The app renames a device by its serial number (MobileWorkspace.SetBleName)
                var body = JObject.Parse(request.Body);
                if (!ulong.TryParse(route[2], out ulong id) || (ulong?)body["id"] != id || string.IsNullOrWhiteSpace((string)body["name"]))
                {
                    return new Response(400, new { error = "id and name expected" });
                }
                lock (deviceNames)
                {
                    deviceNames[id] = (string)body["name"];
                }
                return new Response(200, new { id, name = (string)body["name"] });
            }
            return new Response(404, new { error = "not found" });
        }

        #endregion

        #region Tenant: https://{tenant}/api/tera/plants/...

        public Response HandleTenant(Request request)
        {
            if (!Verify(request.Header("authorization"), request.Header("host")))
            {
                return new Response(401, new { error = "unauthorized" });
            }

            string[] route = request.Segments;
            bool get = request.Method == "GET";
            if (route.Length < 3 || route[0] != "api" || route[1] != "tera" || route[2] != "plants")
            {
                return new Response(404, new { error = "not found" });
            }
            if (route.Length == 3 && get)
            {
                return Page(request, new[] { new { id = PlantId, descr = Texts(manifest.PackageMeaningufulName), timezone = "UTC", latitude = (double?)null, longitude = (double?)null } });
            }
            if (route[3] != PlantId)
            {
                return new Response(404, new { error = "no such plant" });
            }
            if (route.Length == 5 && route[4] == "devices" && get)
            {
                return Page(request, new[]
                {
                    new
                    {
                        id = DeviceId, descr = Texts(info.Info?.Name), serial_address = "1", connection_status = true, is_pco = false,
                        oem_id = manifest.OemID, ov_oem_id = string.Empty, mac_code = manifest.MachineCode, ov_mac_code = string.Empty
                    }
                });
            }
            if (route.Length < 6 || route[4] != "devices" || route[5] != DeviceId)
            {
                return new Response(404, new { error = "no such device" });
            }
            if (route.Length == 7 && route[6] == "models" && get)
            {
                return Page(request, new[] { new { id = manifest.ProjectID + ":" + manifest.ProjectVersion, code = info.Info?.Name, ismain = true, descr = Texts(manifest.PackageMeaningufulName) } });
            }
            if (route.Length == 7 && route[6] == "metrics" && get)
            {
                return Page(request, metrics.Select(pair => new
                {
                    id = pair.Key,
                    isdeprecated = false,
                    um = pair.Value.Parameter.UomSymbol ?? pair.Value.Parameter.UoM,
                    isalarm = (pair.Value.Parameter.Attributes & (uint)(ParameterAttributes.AlarmStatus | ParameterAttributes.AlarmActive)) != 0,
                    type = pair.Value.Type,
                    max = Number(pair.Value.Parameter.Max),
                    min = Number(pair.Value.Parameter.Min),
                    decimals = pair.Value.Type == "REAL" ? 1 : (int?)null,
                    iswriteable = !pair.Value.Parameter.ReadOnly,
                    descr = pair.Value.Descriptions
                }).ToArray());
            }
            if (route.Length == 7 && route[6] == "values" && request.Method == "PATCH")
            {
                // Values of the metrics asked; unknown ones are left out
                var asked = ((JArray)JObject.Parse(request.Body)["metrics"]).Select(metric => (string)metric["id"]);
                lock (values)
                {
                    return new Response(200, new { metrics = asked.Where(values.ContainsKey).Select(id => new { code = id, value = values[id] }).ToArray() });
                }
            }
            if (route.Length == 9 && route[6] == "metrics" && route[8] == "value")
            {
                if (!metrics.TryGetValue(route[7], out Metric metric))
                {
                    return new Response(404, new { error = "no such metric" });
                }
                if (get)
                {
                    lock (values)
                    {
                        return new Response(200, new { value = values[route[7]] });
                    }
                }
                if (request.Method == "PATCH")
                {
                    if (metric.Parameter.ReadOnly)
                    {
                        return new Response(403, new { error = "read-only metric" });
                    }
                    object value = Convert(metric, JObject.Parse(request.Body)["value"], false);
                    if (value == null)
                    {
                        return new Response(400, new { error = $"a {metric.Type} value within the limits expected" });
                    }
                    lock (values)
                    {
                        values[route[7]] = value;
                    }
                    return new Response(200, new { value });
                }
            }
            return new Response(404, new { error = "not found" });
        }

        /// <summary>The first "size" items (all when not given), as {size, resources}</summary>
        private static Response Page<T>(Request request, T[] items)
        {
            long size = request.Query.TryGetValue("size", out string text) && long.TryParse(text, out long asked) ? asked : long.MaxValue;
            var page = items.Take((int)Math.Min(size, int.MaxValue)).ToArray();
            return new Response(200, new { size = page.Length, resources = page });
        }

        private static Dictionary<string, string> Texts(string text) => new Dictionary<string, string> { { "en", text ?? string.Empty } };

        private static double? Number(string text) =>
            double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double number) ? number : null;

        /// <summary>
        /// The value as the metric's type keeps it (bool, long, double, string), or null if it is not one or out of
        /// the limits; a default value from the .stc is text, a written one must be JSON of the type
        /// </summary>
        private static object Convert(Metric metric, JToken token, bool fromText)
        {
            if (token == null)
            {
                return null;
            }
            string text = token.Type == JTokenType.String ? (string)token : null;
            switch (metric.Type)
            {
                case "BOOL":
                    if (token.Type == JTokenType.Boolean)
                        return (bool)token;
                    return fromText && (text == "1" || text == "0") ? text == "1" : fromText && bool.TryParse(text, out bool flag) ? flag : null;
                case "STRING":
                    return text;
                default:
                    double number;
                    if (token.Type == JTokenType.Integer || token.Type == JTokenType.Float)
                        number = (double)token;
                    else if (!fromText || !double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                        return fromText ? 0L : null;
                    if (!fromText && (number < (Number(metric.Parameter.Min) ?? double.MinValue) || number > (Number(metric.Parameter.Max) ?? double.MaxValue)))
                        return null;
                    if (metric.Type == "REAL")
                        return number;
                    return number == Math.Floor(number) ? (long)number : null;
            }
        }

        #endregion

        #region JWT (HS256) bound to the user and the tenant

        private string Sign(string tenant, string name)
        {
            string header = Base64Url(Encoding.UTF8.GetBytes("{\"alg\":\"HS256\",\"typ\":\"JWT\"}"));
            string payload = Base64Url(Encoding.UTF8.GetBytes(new JObject
            {
                ["sub"] = name,
                ["tenant"] = tenant,
                ["exp"] = DateTimeOffset.UtcNow.Add(TokenLifetime).ToUnixTimeSeconds()
            }.ToString(Newtonsoft.Json.Formatting.None)));
            return header + "." + payload + "." + Base64Url(HMACSHA256.HashData(signingKey, Encoding.ASCII.GetBytes(header + "." + payload)));
        }

        /// <summary>A "Bearer" token this service signed, not expired, for the tenant the request was sent to</summary>
        private bool Verify(string authorization, string host)
        {
            const string scheme = "Bearer ";
            string[] parts = authorization != null && authorization.StartsWith(scheme) ? authorization.Substring(scheme.Length).Split('.') : new string[0];
            if (parts.Length != 3 || parts[2] != Base64Url(HMACSHA256.HashData(signingKey, Encoding.ASCII.GetBytes(parts[0] + "." + parts[1]))))
            {
                return false;
            }
            string json = parts[1].Replace('-', '+').Replace('_', '/');
            var payload = JObject.Parse(Encoding.UTF8.GetString(System.Convert.FromBase64String(json.PadRight(json.Length + (4 - json.Length % 4) % 4, '='))));
            return (string)payload["tenant"] == host && (long)payload["exp"] > DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        private static string Base64Url(byte[] bytes) => System.Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        #endregion
    }
}
