// Stand-in for the pGDx display's CGI, written from what the app sends and reads (Mobile/Pgdx/PgdxApi.cs,
// PgdxManager.cs, PgdxWatch.cs): login (named user or the default user) gives the IDALToken cookie the
// other calls need; one group, AppGrp, holds the parameters of the product's .stc, kept in memory (writes
// stay for the next read); readGroups.json answers {"gs":[{"tgs":[{name,code,value,type,quality,ts}]}]}.
// The tag comments are the descriptions of the product's ISAI .xml when there is one.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using ObvaVex.Targeting;
using Pribero.Compiler.Helpers;

namespace Pgdx
{
    /// <summary>
    /// The display: its sessions and the tags of its one group
    /// </summary>
    public class Program
    {
        public const string TokenCookie = "IDALToken";
        public const string GroupName = "AppGrp";
        public const string DefaultUser = "default";
        private const int GoodQuality = 192; // OPC "good"

        /// <summary>
        /// A tag of the group: the parameter, its description and its current value
        /// </summary>
        private class Tag
        {
            public int Code;
            public ParameterInfo Parameter;
            public string Comment;
            public object Value;
            public DateTime Changed;
        }

        /// <summary>
        /// A login: who and from where, and the groups it activated
        /// </summary>
        private class Session
        {
            public string User;
            public IPAddress Address;
            public readonly HashSet<string> ActiveGroups = new HashSet<string>();
        }

        private readonly List<Tag> tags = new List<Tag>();
        private readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        private readonly Dictionary<string, string> users = new Dictionary<string, string>();
        private readonly string projectName;

        public static void Main(string[] args)
        {
            string product = Argument(args, "--product", true);
            int port = int.Parse(Argument(args, "--port", true));
            string user = Argument(args, "--user", false);
            var display = new Program(product, user, Argument(args, "--password", false) ?? string.Empty);

            string prefix = $"http://127.0.0.1:{port}/";
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine($"pGDx display stand-in listening on {prefix} for {Path.GetFullPath(product)}");
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    lock (display)
                    {
                        display.Handle(context);
                    }
                }
                catch (Exception exception)
                {
                    Console.Error.WriteLine($"{context.Request.HttpMethod} {context.Request.Url}: {exception.Message}");
                    context.Response.Abort();
                }
            }
        }

        private static string Argument(string[] args, string name, bool required)
        {
            int index = Array.IndexOf(args, name);
            if (index < 0 || index + 1 >= args.Length)
            {
                if (!required)
                {
                    return null;
                }
                throw new ArgumentException("usage: Pgdx --product <folder> --port <port> [--user <name> --password <password>]");
            }
            return args[index + 1];
        }

        private Program(string productFolder, string user, string password)
        {
            string layoutFolder = Path.Combine(productFolder, "package", "mem_layout");
            var info = CommissioningInfo.Load(Directory.GetFiles(layoutFolder, "*.stc").First());
            projectName = info.Info?.Name ?? string.Empty;

            string isaiPath = Directory.GetFiles(layoutFolder, "*.xml").FirstOrDefault();
            var comments = (isaiPath == null ? null : ISAIHelper.Load(isaiPath)?.isai_ext?.e)?
                .GroupBy(e => e.n).ToDictionary(g => g.Key, g => g.First().d) ?? new Dictionary<string, string>();

            foreach (var parameter in info.Parameters)
            {
                var tag = new Tag
                {
                    Code = tags.Count + 1,
                    Parameter = parameter,
                    Comment = comments.TryGetValue(parameter.Name, out string comment) ? comment : string.Empty,
                    Changed = DateTime.UtcNow,
                };
                object value = Parse(parameter.DataKind, parameter.DefaultValue ?? string.Empty, out bool ok);
                tag.Value = ok ? value : Parse(parameter.DataKind, "0", out _) ?? string.Empty;
                tags.Add(tag);
            }

            if (!string.IsNullOrEmpty(user))
            {
                users[user] = password;
            }
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            var query = request.QueryString;
            string token = request.Cookies[TokenCookie]?.Value;
            sessions.TryGetValue(token ?? string.Empty, out Session session);

            switch (request.Url.AbsolutePath)
            {
                case "/cgi/login":
                    if (query["username"] != null && users.TryGetValue(query["username"], out string password) && password == (query["password"] ?? string.Empty))
                    {
                        Login(request, response, query["username"]);
                    }
                    else
                    {
                        Answer(response, 401, "text/plain", "wrong user name or password");
                    }
                    return;
                case "/cgi/loginDefaultUser":
                    Login(request, response, DefaultUser);
                    return;
                case "/cgi/logout":
                    // The app sends no cookie here: then the logins from the same address end
                    foreach (string key in sessions.Where(s => token != null ? s.Key == token : s.Value.Address.Equals(request.RemoteEndPoint.Address)).Select(s => s.Key).ToArray())
                    {
                        sessions.Remove(key);
                    }
                    Answer(response, 200, "text/plain", string.Empty);
                    return;
                case "/cgi/getProperties":
                    var properties = Items(query, "it").ToDictionary(name => name, name => name == "projectName" ? projectName : null);
                    Answer(response, 200, "application/json", JsonConvert.SerializeObject(properties));
                    return;
            }

            if (session == null)
            {
                Answer(response, 401, "text/plain", "not logged in");
                return;
            }

            switch (request.Url.AbsolutePath)
            {
                case "/cgi/activateGroups":
                case "/cgi/deactivateGroups":
                    var groups = Items(query, "gr").ToArray();
                    if (groups.Length == 0 || groups.Any(group => group != GroupName))
                    {
                        Answer(response, 404, "text/plain", "unknown group");
                        return;
                    }
                    if (request.Url.AbsolutePath == "/cgi/activateGroups")
                    {
                        session.ActiveGroups.UnionWith(groups);
                    }
                    else
                    {
                        session.ActiveGroups.ExceptWith(groups);
                    }
                    Answer(response, 200, "text/plain", string.Empty);
                    return;
                case "/cgi/readGroupMetadata.json":
                    ReadGroupMetadata(query, response);
                    return;
                case "/cgi/readGroups.json":
                    ReadGroups(query, response, session);
                    return;
                case "/cgi/writeTags":
                    WriteTags(query, response);
                    return;
                default:
                    Answer(response, 404, "text/plain", "not found");
                    return;
            }
        }

        private void Login(HttpListenerRequest request, HttpListenerResponse response, string user)
        {
            string token = Guid.NewGuid().ToString("N");
            sessions[token] = new Session { User = user, Address = request.RemoteEndPoint.Address };
            response.AppendHeader("Set-Cookie", $"{TokenCookie}={token}; Path=/");
            Answer(response, 200, "text/plain", string.Empty);
        }

        /// <summary>
        /// The numbered items of a request: n=2&amp;gr1=A&amp;gr2=B gives A, B
        /// </summary>
        private static IEnumerable<string> Items(System.Collections.Specialized.NameValueCollection query, string prefix)
        {
            int.TryParse(query["n"], out int count);
            for (int i = 1; i <= count; i++)
            {
                string item = query[prefix + i];
                if (item != null)
                {
                    yield return item;
                }
            }
        }

        private void ReadGroupMetadata(System.Collections.Specialized.NameValueCollection query, HttpListenerResponse response)
        {
            var groups = Items(query, "gr").ToArray();
            int.TryParse(query["fn"], out int fieldCount);
            var fields = Enumerable.Range(1, fieldCount).Select(i => query["f" + i]).Where(f => f != null).ToArray();
            if (groups.Any(group => group != GroupName))
            {
                Answer(response, 404, "text/plain", "unknown group");
                return;
            }

            var answer = new
            {
                gs = groups.Select(group => new
                {
                    name = group,
                    tgs = tags.Select(tag => fields.ToDictionary(field => field, field => Field(tag, group, field))).ToArray()
                }).ToArray()
            };
            Answer(response, 200, "application/json", JsonConvert.SerializeObject(answer));
        }

        private static object Field(Tag tag, string group, string field)
        {
            switch (field)
            {
                case "name": return tag.Parameter.Name;
                case "comment": return tag.Comment;
                case "type": return tag.Parameter.DataKindCode;
                case "accessMode": return tag.Parameter.ReadOnly ? "R" : "RW";
                case "URI": return $"/{group}/{tag.Parameter.Name}";
                case "code": return tag.Code.ToString(CultureInfo.InvariantCulture);
                default: return null;
            }
        }

        private void ReadGroups(System.Collections.Specialized.NameValueCollection query, HttpListenerResponse response, Session session)
        {
            var groups = Items(query, "gr").ToArray();
            if (groups.Any(group => group != GroupName))
            {
                Answer(response, 404, "text/plain", "unknown group");
                return;
            }
            if (groups.Any(group => !session.ActiveGroups.Contains(group)))
            {
                Answer(response, 409, "text/plain", "group not active");
                return;
            }
            bool withType = string.Equals(query["returnType"], "true", StringComparison.OrdinalIgnoreCase);
            bool withTime = string.Equals(query["returnTS"], "true", StringComparison.OrdinalIgnoreCase);

            var answer = new
            {
                gs = groups.Select(group => new
                {
                    name = group,
                    tgs = tags.Select(tag =>
                    {
                        var item = new Dictionary<string, object>
                        {
                            { "name", tag.Parameter.Name },
                            { "code", tag.Code.ToString(CultureInfo.InvariantCulture) },
                            { "value", tag.Value },
                        };
                        if (withType)
                        {
                            item["type"] = tag.Parameter.DataKindCode;
                        }
                        item["quality"] = GoodQuality;
                        if (withTime)
                        {
                            item["ts"] = tag.Changed;
                        }
                        return item;
                    }).ToArray()
                }).ToArray()
            };
            Answer(response, 200, "application/json", JsonConvert.SerializeObject(answer, new JsonSerializerSettings { DateFormatString = "yyyy-MM-ddTHH:mm:ssZ" }));
        }

        /// <summary>
        /// Writes t1..tn with v1..vn; each value must suit the kind, the range and the access of its tag.
        /// returnValue=BOOL answers true or false for each tag, one a line.
        /// </summary>
        private void WriteTags(System.Collections.Specialized.NameValueCollection query, HttpListenerResponse response)
        {
            int.TryParse(query["n"], out int count);
            var results = new List<bool>();
            for (int i = 1; i <= count; i++)
            {
                var tag = tags.FirstOrDefault(t => t.Parameter.Name == query["t" + i]);
                object value = null;
                bool ok = tag != null && !tag.Parameter.ReadOnly && query["v" + i] != null
                    && (value = Parse(tag.Parameter.DataKind, query["v" + i], out bool parsed)) != null && parsed
                    && InRange(tag.Parameter, value);
                if (ok)
                {
                    tag.Value = value;
                    tag.Changed = DateTime.UtcNow;
                }
                results.Add(ok);
            }

            string body = string.Equals(query["returnValue"], "BOOL", StringComparison.OrdinalIgnoreCase)
                ? string.Join("\n", results.Select(r => r ? "true" : "false"))
                : string.Empty;
            Answer(response, 200, "text/plain", body);
        }

        /// <summary>
        /// A value written or stored by its kind: numbers (and BOOL as 0 or 1) as numbers, the other kinds as text
        /// </summary>
        private static object Parse(DataKind kind, string text, out bool ok)
        {
            var invariant = CultureInfo.InvariantCulture;
            ok = true;
            switch (kind)
            {
                case DataKind.BOOL:
                    if (text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase)) return 1L;
                    if (text == "0" || string.Equals(text, "false", StringComparison.OrdinalIgnoreCase)) return 0L;
                    break;
                case DataKind.SINT: if (sbyte.TryParse(text, NumberStyles.Integer, invariant, out sbyte i8)) return (long)i8; break;
                case DataKind.INT: if (short.TryParse(text, NumberStyles.Integer, invariant, out short i16)) return (long)i16; break;
                case DataKind.DINT: if (int.TryParse(text, NumberStyles.Integer, invariant, out int i32)) return (long)i32; break;
                case DataKind.LINT: if (long.TryParse(text, NumberStyles.Integer, invariant, out long i64)) return i64; break;
                case DataKind.BYTE:
                case DataKind.USINT: if (byte.TryParse(text, NumberStyles.Integer, invariant, out byte u8)) return (long)u8; break;
                case DataKind.WORD:
                case DataKind.UINT: if (ushort.TryParse(text, NumberStyles.Integer, invariant, out ushort u16)) return (long)u16; break;
                case DataKind.DWORD:
                case DataKind.UDINT: if (uint.TryParse(text, NumberStyles.Integer, invariant, out uint u32)) return (long)u32; break;
                case DataKind.LWORD:
                case DataKind.ULINT: if (ulong.TryParse(text, NumberStyles.Integer, invariant, out ulong u64)) return u64; break;
                case DataKind.REAL: if (float.TryParse(text, NumberStyles.Float, invariant, out float r32)) return r32; break;
                case DataKind.LREAL: if (double.TryParse(text, NumberStyles.Float, invariant, out double r64)) return r64; break;
                default:
                    return text;
            }
            ok = false;
            return null;
        }

        private static bool InRange(ParameterInfo parameter, object value)
        {
            if (value is string)
            {
                return true;
            }
            double number = Convert.ToDouble(value, CultureInfo.InvariantCulture);
            bool hasMin = double.TryParse(parameter.Min, NumberStyles.Float, CultureInfo.InvariantCulture, out double min);
            bool hasMax = double.TryParse(parameter.Max, NumberStyles.Float, CultureInfo.InvariantCulture, out double max);
            return (!hasMin || number >= min) && (!hasMax || number <= max);
        }

        private static void Answer(HttpListenerResponse response, int status, string contentType, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            response.StatusCode = status;
            response.ContentType = contentType + "; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
