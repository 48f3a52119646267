// Stand-in for a cpCO controller's web server, written from what the app sends and reads (Mobile/CpcoWeb/CpcoWebManager.cs,
// CpcoWebWatch.cs, Services/MobileWorkspace.cs LoadWorkspaceCpcoWeb, UI/ViewModels/ConnectionViewModel.cs), answering
// as the in-app web server's PriberoCGI serves the same pages:
//   getvar.csv  (GET query or POST body: name=<n>&name=<n>..., id=<id>, all=1; nothing at all gives every variable)
//               -> CSV name,id,desc,type,access,val, one row per variable found
//   setvar.csv  (GET query or POST body: <name or id>=<value>&...) -> CSV name,id,desc,type,access,val,status
// The variables are the product's .stc parameters (descriptions from its ISAI .xml), kept in memory: writes stay for the
// next read. With --mdns it announces itself over mDNS (service _cpcoweb._tcp, sent on the loopback interface only) with
// the TXT records the app reads: OemId, ProjectGuid, Version, MachineCode, OV_OemId, OV_MachineCode. That is off by
// default: Makaretu.Dns.Multicast 0.27.0 also joins the mDNS group on the default route's interface, so the kernel sends
// IGMP reports out of the machine there (seen on this machine), which the tests must not do.
// Usage: CpcoWeb --product <folder> --port <port> [--mdns]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using CsvHelper.Configuration.Attributes;
using Makaretu.Dns;
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Targeting;
using ObvaVex.Utils;
using Pribero.Compiler.Helpers;

namespace CpcoWeb
{
    /// <summary>
    /// The web server: the controller's variables and the two CGI pages
    /// </summary>
    public class Program
    {
        /// <summary>DNS-SD service type of the web server (the connection page browses for it)</summary>
        public const string ServiceType = "_cpcoweb._tcp";

        /// <summary>
        /// A variable of the controller
        /// </summary>
        private class Variable
        {
            public int Id;
            public ParameterInfo Parameter;
            public string Description;
            public string Value;
        }

        /// <summary>A row of getvar.csv (the columns of the in-app web server's GetVarResult)</summary>
        private class GetVarRow
        {
            [Index(0)] public string name { get; set; }
            [Index(1)] public int id { get; set; }
            [Index(2)] public string desc { get; set; }
            [Index(3)] public string type { get; set; }
            [Index(4)] public string access { get; set; }
            [Index(5)] public string val { get; set; }
        }

        /// <summary>A row of setvar.csv (the columns of the in-app web server's SetVarResult)</summary>
        private class SetVarRow : GetVarRow
        {
            [Index(6)] public string status { get; set; }
        }

        private readonly List<Variable> variables = new List<Variable>();

        public static void Main(string[] args)
        {
            string product = Argument(args, "--product");
            int port = int.Parse(Argument(args, "--port"));
            var server = new Program(product);

            string prefix = $"http://127.0.0.1:{port}/";
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine($"cpCO web server stand-in listening on {prefix} for {Path.GetFullPath(product)}");
            if (args.Contains("--mdns"))
            {
                Announce(product, port);
            }
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    lock (server)
                    {
                        server.Handle(context);
                    }
                }
                catch (Exception exception)
                {
                    Console.Error.WriteLine($"{context.Request.HttpMethod} {context.Request.Url}: {exception.Message}");
                    context.Response.Abort();
                }
            }
        }

        private static string Argument(string[] args, string name)
        {
            int index = Array.IndexOf(args, name);
            if (index < 0 || index + 1 >= args.Length)
            {
                throw new ArgumentException("usage: CpcoWeb --product <folder> --port <port> [--mdns]");
            }
            return args[index + 1];
        }

        private Program(string productFolder)
        {
            string layoutFolder = Path.Combine(productFolder, "package", "mem_layout");
            var info = CommissioningInfo.Load(Directory.GetFiles(layoutFolder, "*.stc").First());
            string isaiPath = Directory.GetFiles(layoutFolder, "*.xml").FirstOrDefault();
            var descriptions = (isaiPath == null ? null : ISAIHelper.Load(isaiPath)?.isai_ext?.e)?
                .GroupBy(e => e.n).ToDictionary(g => g.Key, g => g.First().d) ?? new Dictionary<string, string>();

            foreach (var parameter in info.Parameters)
            {
                variables.Add(new Variable
                {
                    Id = variables.Count + 1,
                    Parameter = parameter,
                    Description = descriptions.TryGetValue(parameter.Name, out string description) ? description : string.Empty,
                    Value = Normalize(parameter.DataKind, parameter.DefaultValue) ?? Normalize(parameter.DataKind, "0") ?? string.Empty,
                });
            }
        }

        /// <summary>
        /// Announces the server over mDNS on the loopback interface only (no traffic leaves the machine); runs until the process ends
        /// </summary>
        private static void Announce(string productFolder, int port)
        {
            var manifest = ProductManifest.Load(Path.Combine(productFolder, "manifest.xml"));
            // The library leaves the loopback interface out of what it passes to the filter when another is up: take it directly
            var mdns = new MulticastService(_ => NetworkInterface.GetAllNetworkInterfaces()
                .Where(nic => nic.NetworkInterfaceType == NetworkInterfaceType.Loopback && nic.OperationalStatus != OperationalStatus.Down))
            {
                UseIpv6 = false,
            };
            var discovery = new ServiceDiscovery(mdns);
            var profile = new ServiceProfile("cpco-" + manifest.MachineCode.ToLowerInvariant(), ServiceType, (ushort)port, new[] { IPAddress.Loopback });
            profile.AddProperty("OemId", manifest.OemID);
            profile.AddProperty("ProjectGuid", manifest.ProjectID);
            profile.AddProperty("Version", manifest.ProjectVersion);
            profile.AddProperty("MachineCode", manifest.MachineCode);
            // The overriding identity (the app reads these two into its OemInfo)
            profile.AddProperty("OV_OemId", manifest.OemID);
            profile.AddProperty("OV_MachineCode", manifest.MachineCode);
            discovery.Advertise(profile);
            mdns.Start();
            Console.WriteLine($"Announced {profile.FullyQualifiedName} over mDNS on the loopback interface");
        }

        private void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            string page = request.Url.AbsolutePath.Trim('/');
            if (page != "getvar.csv" && page != "setvar.csv")
            {
                Answer(context.Response, 404, "text/plain", "not found");
                return;
            }

            // As the in-app web server: the pairs come from the POST body or the GET query
            string pairs = request.HttpMethod == "POST"
                ? new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd()
                : request.Url.Query.TrimStart('?');
            var items = pairs.Split('&', StringSplitOptions.RemoveEmptyEntries)
                .Select(pair => pair.Split('=', 2))
                .Select(pair => new KeyValuePair<string, string>(Unescape(pair[0]), pair.Length > 1 ? Unescape(pair[1]) : string.Empty))
                .ToList();

            string csv = page == "getvar.csv" ? GetVar(items) : SetVar(items);
            Answer(context.Response, 200, "text/csv", csv);
        }

        private string GetVar(List<KeyValuePair<string, string>> items)
        {
            var found = new List<Variable>();
            if (items.Count == 0)
            {
                found.AddRange(variables);
            }
            foreach (var item in items)
            {
                switch (item.Key)
                {
                    case "name":
                        found.AddRange(variables.Where(v => v.Parameter.Name == item.Value));
                        break;
                    case "id":
                        found.AddRange(variables.Where(v => v.Id.ToString(CultureInfo.InvariantCulture) == item.Value));
                        break;
                    case "all":
                        if (item.Value == "1")
                        {
                            found.AddRange(variables);
                        }
                        break;
                }
            }
            return found.Select(v => Fill(new GetVarRow(), v)).ToCsv(CsvUtils.GetDefaultConfiguration());
        }

        private string SetVar(List<KeyValuePair<string, string>> items)
        {
            var rows = new List<SetVarRow>();
            foreach (var item in items)
            {
                var variable = variables.FirstOrDefault(v => v.Parameter.Name == item.Key)
                    ?? variables.FirstOrDefault(v => v.Id.ToString(CultureInfo.InvariantCulture) == item.Key);
                if (variable == null)
                {
                    continue;
                }
                string status = "ReadOnly";
                if (!variable.Parameter.ReadOnly)
                {
                    string value = Normalize(variable.Parameter.DataKind, item.Value);
                    status = value == null ? "Error" : "OK";
                    variable.Value = value ?? variable.Value;
                }
                var row = Fill(new SetVarRow(), variable);
                row.status = status;
                rows.Add(row);
            }
            return rows.ToCsv(CsvUtils.GetDefaultConfiguration());
        }

        private static T Fill<T>(T row, Variable variable) where T : GetVarRow
        {
            row.name = variable.Parameter.Name;
            row.id = variable.Id;
            row.desc = variable.Description;
            row.type = variable.Parameter.DataKind.ToString();
            row.access = variable.Parameter.ReadOnly ? "R" : "RW";
            row.val = variable.Value;
            return row;
        }

        private static string Unescape(string text) => Uri.UnescapeDataString(text.Replace('+', ' '));

        /// <summary>
        /// The value as the server keeps and answers it (invariant text of its kind); null when it is not one of that kind
        /// </summary>
        private static string Normalize(DataKind kind, string text)
        {
            text = (text ?? string.Empty).Trim();
            var invariant = CultureInfo.InvariantCulture;
            switch (kind)
            {
                case DataKind.BOOL:
                    if (text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase)) return "1";
                    if (text == "0" || text.Equals("false", StringComparison.OrdinalIgnoreCase)) return "0";
                    return null;
                case DataKind.REAL:
                    return float.TryParse(text, NumberStyles.Float, invariant, out float real) ? real.ToString("R", invariant) : null;
                case DataKind.LREAL:
                    return double.TryParse(text, NumberStyles.Float, invariant, out double lreal) ? lreal.ToString("R", invariant) : null;
                case DataKind.SINT:
                    return sbyte.TryParse(text, NumberStyles.Integer, invariant, out sbyte sint) ? sint.ToString(invariant) : null;
                case DataKind.INT:
                    return short.TryParse(text, NumberStyles.Integer, invariant, out short i16) ? i16.ToString(invariant) : null;
                case DataKind.DINT:
                    return int.TryParse(text, NumberStyles.Integer, invariant, out int i32) ? i32.ToString(invariant) : null;
                case DataKind.LINT:
                    return long.TryParse(text, NumberStyles.Integer, invariant, out long i64) ? i64.ToString(invariant) : null;
                case DataKind.USINT:
                case DataKind.BYTE:
                    return byte.TryParse(text, NumberStyles.Integer, invariant, out byte u8) ? u8.ToString(invariant) : null;
                case DataKind.UINT:
                case DataKind.WORD:
                    return ushort.TryParse(text, NumberStyles.Integer, invariant, out ushort u16) ? u16.ToString(invariant) : null;
                case DataKind.UDINT:
                case DataKind.DWORD:
                    return uint.TryParse(text, NumberStyles.Integer, invariant, out uint u32) ? u32.ToString(invariant) : null;
                case DataKind.ULINT:
                case DataKind.LWORD:
                    return ulong.TryParse(text, NumberStyles.Integer, invariant, out ulong u64) ? u64.ToString(invariant) : null;
                default:
                    // Text, dates and times are kept as written
                    return text;
            }
        }

        private static void Answer(HttpListenerResponse response, int status, string contentType, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentEncoding = Encoding.UTF8;
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
