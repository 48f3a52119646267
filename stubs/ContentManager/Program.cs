// Stand-in for the content-manager web service the app downloads product packages from (ContentManagerApi).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using ObvaVex.Commissioning.DataModels;

namespace ContentManager
{
    /// <summary>
    /// Serves one product revision: &lt;product&gt;/manifest.xml describes it and &lt;product&gt;/package/ holds its files
    /// as the app keeps them in its version folder. The optional &lt;product&gt;/files.txt gives the tags and keywords
    /// of files, one "packet_path;tags;keywords" a line (tags and keywords comma-separated).
    /// </summary>
    public static class Program
    {
        private const int PacketRevisionID = 1;
        private const string ZipTopFolder = "package";

        /// <summary>Category of the files of a top folder of the package; the other folders are their own category</summary>
        private static readonly Dictionary<string, string> Categories = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "mem_layout", "variables-model" },
            { "localizations", "i18n" },
            { "data_presentation", "data-presentation" },
            { "UI", "cweb" },
        };

        private static readonly Dictionary<string, byte[]> downloads = new Dictionary<string, byte[]>();
        private static string productFolder;
        private static string uploadsFolder;

        /// <summary>Selection posted to packets/{id}/prepare and packets/{id}/files (its apptype is not used)</summary>
        private class Selection
        {
            public string[] categories { get; set; }
            public string[] tags { get; set; }
        }

        /// <summary>An entry of file_list_info</summary>
        private class PacketFile
        {
            public string packet_path;
            public string tags;
            public string keywords;
            public string category;
        }

        public static void Main(string[] args)
        {
            productFolder = Argument(args, "--product");
            uploadsFolder = Path.GetFullPath(Argument(args, "--uploads")).TrimEnd(Path.DirectorySeparatorChar);
            Directory.CreateDirectory(uploadsFolder);
            string prefix = $"http://127.0.0.1:{int.Parse(Argument(args, "--port"))}/";

            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine($"Content manager stand-in listening on {prefix} for {Path.GetFullPath(productFolder)}");
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    Handle(context);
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
                throw new ArgumentException("usage: ContentManager --product <folder> --port <port> --uploads <folder>");
            }
            return args[index + 1];
        }

        private static void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            string[] route = request.Url.AbsolutePath.Trim('/').Split('/');
            bool isGet = request.HttpMethod == "GET";

            if (isGet && route.Length == 1 && route[0].Length == 0)
            {
                // The service is up (the app's reachability check asks here)
                Answer(response, 200, new { service = "content manager" });
            }
            else if (isGet && route.Length == 1 && route[0] == "packets")
            {
                Answer(response, 200, ListPackets(request));
            }
            else if (!isGet && route.Length == 3 && route[0] == "packets" && route[1] == PacketRevisionID.ToString() && (route[2] == "prepare" || route[2] == "files"))
            {
                var selection = JsonConvert.DeserializeObject<Selection>(new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd()) ?? new Selection();
                var files = SelectFiles(selection);
                if (route[2] == "files")
                {
                    Answer(response, 200, new { file_list_info = files });
                }
                else
                {
                    string id = Guid.NewGuid().ToString("N");
                    downloads[id] = Zip(files);
                    Answer(response, 200, new { packet_download_id = id, delay_time = 0 });
                }
            }
            else if (isGet && route.Length == 2 && route[0] == "downloads" && downloads.TryGetValue(route[1], out byte[] zip))
            {
                response.ContentType = "application/zip";
                response.ContentLength64 = zip.Length;
                response.OutputStream.Write(zip, 0, zip.Length);
                response.Close();
            }
            else if (!isGet && route.Length == 2 && route[0] == "extra" && route[1] == "upload")
            {
                Upload(request, response);
            }
            else
            {
                Answer(response, 404, new { error = "not found" });
            }
        }

        private static object ListPackets(HttpListenerRequest request)
        {
            string manifestPath = Path.Combine(productFolder, WorkspacePathsProvider.MANIFEST_NAME);
            var manifest = ProductManifest.Load(manifestPath);
            var query = request.QueryString;
            if (manifest == null || !Same(query["oem"], manifest.OemID) || !Same(query["proj"], manifest.ProjectID)
                || !Same(query["version"], manifest.ProjectVersion) || !Same(query["machine"], manifest.MachineCode))
            {
                return new object[0];
            }

            return new[]
            {
                new
                {
                    packet_revision_id = PacketRevisionID,
                    community = string.Empty,
                    creation_date = File.GetLastWriteTimeUtc(manifestPath).ToString("yyyy-MM-dd HH:mm:ss"),
                    revision_code = manifest.PackageRevision,
                    description = manifest.PackageMeaningufulName,
                    tenant = request.Headers["X-Tenant"],
                    oem = manifest.OemID,
                    proj = manifest.ProjectID,
                    version = manifest.ProjectVersion,
                    machine = manifest.MachineCode
                }
            };
        }

        private static bool Same(string a, string b)
        {
            return string.Equals(a ?? string.Empty, b ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Files of the package in the categories asked (all when none is asked) whose tags suit the tags asked:
        /// for each kind of tag a file has (lang_, target_), one of them must be asked; a file without tags always suits.
        /// </summary>
        private static List<PacketFile> SelectFiles(Selection selection)
        {
            string descriptionsPath = Path.Combine(productFolder, "files.txt");
            var descriptions = File.Exists(descriptionsPath)
                ? File.ReadAllLines(descriptionsPath).Select(line => line.Split(';')).Where(fields => fields.Length > 1).ToDictionary(fields => fields[0].Trim(), StringComparer.OrdinalIgnoreCase)
                : new Dictionary<string, string[]>();
            var categories = selection.categories ?? new string[0];
            var tags = selection.tags ?? new string[0];

            string packageFolder = Path.Combine(productFolder, "package");
            var files = new List<PacketFile>();
            foreach (string filePath in Directory.GetFiles(packageFolder, "*", SearchOption.AllDirectories).OrderBy(path => path, StringComparer.Ordinal))
            {
                string packetPath = Path.GetRelativePath(packageFolder, filePath).Replace('\\', '/');
                string[] folders = packetPath.Split('/');
                var file = new PacketFile
                {
                    packet_path = packetPath,
                    tags = descriptions.TryGetValue(packetPath, out string[] fields) ? fields[1].Trim()
                        : (folders.Length > 2 && folders[0] == WorkspacePathsProvider.UI_FOLDER ? "target_" + folders[1] : string.Empty),
                    keywords = fields?.Length > 2 ? fields[2].Trim() : string.Empty,
                    category = Categories.TryGetValue(folders[0], out string category) ? category : folders[0]
                };

                bool inCategory = categories.Length == 0 || categories.Contains(file.category, StringComparer.OrdinalIgnoreCase);
                bool tagsSuit = file.tags.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                    .GroupBy(tag => tag.Split('_')[0]).All(kind => kind.Any(tag => tags.Contains(tag, StringComparer.OrdinalIgnoreCase)));
                if (inCategory && tagsSuit)
                {
                    files.Add(file);
                }
            }
            return files;
        }

        /// <summary>Zip of the files under one top folder: the app moves the first folder of the zip to its version folder</summary>
        private static byte[] Zip(IEnumerable<PacketFile> files)
        {
            using (var stream = new MemoryStream())
            {
                using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
                {
                    foreach (var file in files)
                    {
                        zip.CreateEntryFromFile(Path.Combine(productFolder, "package", file.packet_path), ZipTopFolder + "/" + file.packet_path);
                    }
                }
                return stream.ToArray();
            }
        }

        /// <summary>Stores the "file" part of the form at the "path" part under the uploads folder</summary>
        private static void Upload(HttpListenerRequest request, HttpListenerResponse response)
        {
            var form = ReadForm(request);
            string path = form.TryGetValue("path", out byte[] pathBytes) ? Encoding.UTF8.GetString(pathBytes) : string.Empty;
            string target = Path.GetFullPath(Path.Combine(uploadsFolder, path));
            if (!form.ContainsKey("file") || !target.StartsWith(uploadsFolder + Path.DirectorySeparatorChar))
            {
                Answer(response, 400, new { success = string.Empty });
                return;
            }

            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.WriteAllBytes(target, form["file"]);
            Answer(response, 200, new { success = Path.GetRelativePath(uploadsFolder, target).Replace('\\', '/') });
        }

        /// <summary>Parts of a multipart/form-data body by name</summary>
        private static Dictionary<string, byte[]> ReadForm(HttpListenerRequest request)
        {
            // Latin-1 maps each byte to one char, so binary parts come through the string handling unchanged
            string body = new StreamReader(request.InputStream, Encoding.Latin1, false).ReadToEnd();
            string boundary = "--" + Regex.Match(request.ContentType ?? string.Empty, "boundary=\"?([^\";]+)").Groups[1].Value;
            var form = new Dictionary<string, byte[]>();
            foreach (string part in body.Split(boundary))
            {
                int headersEnd = part.IndexOf("\r\n\r\n");
                var name = headersEnd < 0 ? Match.Empty : Regex.Match(part.Substring(0, headersEnd), "; name=\"?([^\";\r\n]+)");
                if (name.Success)
                {
                    // The part ends with the CRLF that comes before the next boundary
                    form[name.Groups[1].Value] = Encoding.Latin1.GetBytes(part.Substring(headersEnd + 4, part.Length - headersEnd - 6));
                }
            }
            return form;
        }

        private static void Answer(HttpListenerResponse response, int statusCode, object body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
            response.StatusCode = statusCode;
            response.ContentType = "application/json";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }
    }
}
