using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace ObvaVex.CloudServices
{
    /// <summary>
    /// Client of the content-manager service, which serves the workspace packages of the products
    /// (profiles, configurations, translations, documents, UI) and receives extra files.
    /// <br>
    /// A package revision is listed, then prepared for a set of categories and tags, then downloaded as
    /// a zip/tar/lzma archive. The token goes in the Authorization header (Bearer), the tenant in the
    /// X-Tenant header; both are left out when null.
    /// </br>
    /// </summary>
    public static class ContentManagerApi
    {
        /// <summary>
        /// Environment variable that gives the address of the service
        /// </summary>
        public const string BaseAddressVariable = "OBVAVEX_CONTENT_MANAGER_URL";

        private const string PACKETS = "packets";
        private const string PREPARE = "prepare";
        private const string FILES = "files";
        private const string DOWNLOADS = "downloads";
        private const string EXTRA_UPLOAD = "extra/upload";

        private const string AUTHENTICATION_HEADER_SCHEME = "Bearer";
        private const string TENANT_HEADER = "X-Tenant";
        private const string MimeTypeJson = "application/json";
        private const int DEFAULT_TIMEOUT = 60000; // 60 seconds in ms

        private static readonly HttpClient httpClient = new HttpClient()
        {
            Timeout = TimeSpan.FromMilliseconds(DEFAULT_TIMEOUT)
        };

        /// <summary>
        /// Address of the service; taken from the <see cref="BaseAddressVariable"/> environment variable,
        /// else the service on this machine (http://127.0.0.1:5080/)
        /// </summary>
        public static string BaseAddress { get; set; } = Environment.GetEnvironmentVariable(BaseAddressVariable) ?? "http://127.0.0.1:5080/";

        /// <summary>
        /// Lists the package revisions of a product version.
        /// <br>
        /// GET packets?oem=&amp;proj=&amp;version=&amp;machine=&amp;env= → JSON array of
        /// {packet_revision_id, community, creation_date, revision_code, description, tenant, oem, proj, version, machine}
        /// </br>
        /// </summary>
        /// <param name="oem">OEM id</param>
        /// <param name="product">Product (project) GUID</param>
        /// <param name="version">Project version</param>
        /// <param name="machine">Machine code</param>
        /// <param name="environment">Environment of the packages (PROD, ...)</param>
        /// <param name="tenant">Tenant, or null</param>
        /// <param name="token">Access token, or null</param>
        public static async Task<HttpResponseMessage> ListPackets(string oem, string product, string version, string machine, string environment, string tenant, string token)
        {
            string query = string.Join("&", new[]
            {
                "oem=" + Uri.EscapeDataString(oem ?? string.Empty),
                "proj=" + Uri.EscapeDataString(product ?? string.Empty),
                "version=" + Uri.EscapeDataString(version ?? string.Empty),
                "machine=" + Uri.EscapeDataString(machine ?? string.Empty),
                "env=" + Uri.EscapeDataString(environment ?? string.Empty)
            });

            HttpRequestMessage httpRequest = CreateRequest(HttpMethod.Get, $"{PACKETS}?{query}", tenant, token);

            return await httpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseContentRead);
        }

        /// <summary>
        /// Asks the service to build the archive of a package revision with the files of the categories and tags.
        /// <br>
        /// POST packets/{id}/prepare, JSON {categories, tags, apptype} → {packet_download_id, delay_time (seconds)}
        /// </br>
        /// </summary>
        /// <param name="packetRevisionID">Package revision id</param>
        /// <param name="categories">Categories of files</param>
        /// <param name="tags">Tags of files (lang_xx, target_idiom, lang_default)</param>
        /// <param name="tenant">Tenant, or null</param>
        /// <param name="token">Access token, or null</param>
        /// <param name="apptype">Application type the package is for</param>
        public static async Task<HttpResponseMessage> PreparePacket(int packetRevisionID, IEnumerable<string> categories, IEnumerable<string> tags, string tenant, string token, string apptype)
        {
            HttpRequestMessage httpRequest = CreateRequest(HttpMethod.Post, $"{PACKETS}/{packetRevisionID}/{PREPARE}", tenant, token);
            httpRequest.Content = CreateSelectionContent(categories, tags, apptype);

            return await httpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseContentRead);
        }

        /// <summary>
        /// Lists the files of a package revision selected by the categories and tags.
        /// <br>
        /// POST packets/{id}/files, JSON {categories, tags, apptype} → {file_list_info: [{packet_path, tags, keywords, category}]}
        /// </br>
        /// </summary>
        /// <param name="packetRevisionID">Package revision id</param>
        /// <param name="categories">Categories of files</param>
        /// <param name="tags">Tags of files (lang_xx, target_idiom, lang_default)</param>
        /// <param name="tenant">Tenant, or null</param>
        /// <param name="token">Access token, or null</param>
        /// <param name="apptype">Application type the package is for</param>
        public static async Task<HttpResponseMessage> GetPacketFileInfo(int packetRevisionID, IEnumerable<string> categories, IEnumerable<string> tags, string tenant, string token, string apptype)
        {
            HttpRequestMessage httpRequest = CreateRequest(HttpMethod.Post, $"{PACKETS}/{packetRevisionID}/{FILES}", tenant, token);
            httpRequest.Content = CreateSelectionContent(categories, tags, apptype);

            return await httpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseContentRead);
        }

        /// <summary>
        /// Downloads a prepared archive. Only the headers are read: the content is read by the caller.
        /// <br>
        /// GET downloads/{id} → the archive (Content-Type application/zip, application/tar or application/lzma: the subtype is the file extension,
        /// with Content-Length), or JSON {error, delay_time (seconds)} while it is not ready
        /// </br>
        /// </summary>
        /// <param name="packetDownloadID">Download id given by <see cref="PreparePacket"/></param>
        /// <param name="tenant">Tenant, or null</param>
        /// <param name="token">Access token, or null</param>
        public static async Task<HttpResponseMessage> DownloadPacket(string packetDownloadID, string tenant, string token)
        {
            HttpRequestMessage httpRequest = CreateRequest(HttpMethod.Get, $"{DOWNLOADS}/{Uri.EscapeDataString(packetDownloadID)}", tenant, token);

            return await httpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseHeadersRead);
        }

        /// <summary>
        /// Uploads a file (device logs, system errors) to the extra storage of the tenant.
        /// <br>
        /// POST extra/upload, multipart form {path, file} → {success}
        /// </br>
        /// </summary>
        /// <param name="filePath">Path of the local file</param>
        /// <param name="destinationPath">Path of the file in the storage (folder/name)</param>
        /// <param name="tenant">Tenant</param>
        public static async Task<HttpResponseMessage> ExtraUpload(string filePath, string destinationPath, string tenant)
        {
            HttpRequestMessage httpRequest = CreateRequest(HttpMethod.Post, EXTRA_UPLOAD, tenant, null);

            var content = new MultipartFormDataContent();
            content.Add(new StringContent(destinationPath.Replace('\\', '/'), Encoding.UTF8), "path");
            content.Add(new ByteArrayContent(File.ReadAllBytes(filePath)), "file", Path.GetFileName(filePath));
            httpRequest.Content = content;

            return await httpClient.SendAsync(httpRequest, HttpCompletionOption.ResponseContentRead);
        }

        private static HttpRequestMessage CreateRequest(HttpMethod method, string route, string tenant, string token)
        {
            HttpRequestMessage httpRequest = new HttpRequestMessage(method, BaseAddress.TrimEnd('/') + "/" + route);

            if (!string.IsNullOrEmpty(token))
            {
                httpRequest.Headers.Authorization = new AuthenticationHeaderValue(AUTHENTICATION_HEADER_SCHEME, token);
            }

            if (!string.IsNullOrEmpty(tenant))
            {
                httpRequest.Headers.Add(TENANT_HEADER, tenant);
            }

            return httpRequest;
        }

        private static StringContent CreateSelectionContent(IEnumerable<string> categories, IEnumerable<string> tags, string apptype)
        {
            var selection = new
            {
                categories = categories?.ToArray() ?? new string[0],
                tags = tags?.ToArray() ?? new string[0],
                apptype
            };

            return new StringContent(JsonConvert.SerializeObject(selection), Encoding.UTF8, MimeTypeJson);
        }
    }
}
