/*
 * Keeps a local, unpacked copy of a cloud content package for one product version and machine, as
 * described by a WorkspacePathsProvider. EnsureWorkspacePackage drives the flow. It clears what
 * interrupted runs left behind and asks the content service for the newest packet. It then
 * prepares and downloads that packet into a package file next to the version folder, unpacks it
 * through a shared tmp folder and turns the downloaded package info into the manifest. An empty
 * lock file marks a run in progress and is removed only once the manifest is in place, so a lock
 * that is still there tells later calls the last run did not finish. The other public helpers
 * parse cached folder and file names, list cache entries and compare local and remote revisions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using ObvaVex.CloudServices;
using ObvaVex.CloudServices.Extensions;
using ObvaVex.Commissioning.Resources;
using ObvaVex.Commissioning.Utils;
using ObvaVex.Compression;
using Newtonsoft.Json;
using System.Runtime.InteropServices;
using ObvaVex.Components.Services;
using ObvaVex.Utils;

namespace ObvaVex.Commissioning.DataModels
{
    public static class WorkspacePackageProvider
    {
        /// <summary>
        /// One item of the packet list read by ListPackets. Newtonsoft binds JSON keys to the
        /// constructor parameter names, so keys such as oem, proj, version and machine fill OemId,
        /// ProjectId, ProjectVersion and MachineCode.
        /// </summary>
        private class PacketResponse
        {
            public int PacketRevisionID { get; }
            public string Community { get; }
            public string CreationDate { get; }
            public string RevisionCode { get; }
            public string Description { get; }
            public string Tenant { get; }
            public string OemId { get; }
            public string ProjectId { get; }
            public string ProjectVersion { get; }
            public string MachineCode { get; }

            [JsonConstructor]
            public PacketResponse(int packet_revision_id, string community, string creation_date, string revision_code, string description, string tenant, string oem, string proj, string version, string machine)
            {
                this.PacketRevisionID = packet_revision_id;
                this.Community = community;
                this.CreationDate = creation_date;
                this.RevisionCode = revision_code;
                this.Description = description;
                this.Tenant=tenant;
                this.OemId = oem;
                this.ProjectId = proj;
                this.ProjectVersion = version;
                this.MachineCode = machine;
            }
        }

        /// <summary>
        /// Reply of the prepare call: the id that DownloadPacket needs and a DelayTime that
        /// EnsureWorkspacePackage multiplies by 1000 before it waits.
        /// </summary>
        private class PreparePacketResponse
        {
            public string PacketDownloadID { get; }
            public int DelayTime { get; }

            [JsonConstructor]
            public PreparePacketResponse(string packet_download_id, int delay_time)
            {
                this.PacketDownloadID = packet_download_id;
                this.DelayTime = delay_time;
            }
        }

        /// <summary>
        /// Lists the files of a prepared packet. EnsureWorkspacePackage also serializes subsets of
        /// it into FILES_INFO files, and the JsonProperty names keep those files in the same
        /// snake_case shape the service sends.
        /// </summary>
        public class PacketFileInfoResponse
        {
            [JsonProperty("file_list_info", PropertyName = "file_list_info")]
            public FileListInfo[] FileListInfo { get; }

            [JsonConstructor]
            public PacketFileInfoResponse(IEnumerable<FileListInfo> file_list_info)
            {
                // ToArray builds a new array, so each grouped subset built in
                // EnsureWorkspacePackage gets its own array.
                this.FileListInfo = file_list_info.ToArray();
            }
        }

        public class FileListInfo
        {
            [JsonProperty("packet_path", PropertyName = "packet_path")]
            public string PacketPath { get; }

            [JsonProperty("tags", PropertyName = "tags")]
            public string Tags { get; }

            [JsonProperty("keywords", PropertyName = "keywords")]
            public string Keywords { get; }

            [JsonProperty("category", PropertyName = "category")]
            public string Category { get; }

            [JsonConstructor]
            public FileListInfo(string packet_path, string tags, string keywords, string category)
            {
                this.PacketPath = packet_path;
                this.Tags = tags;
                this.Keywords = keywords;
                this.Category = category;
            }
        }

        /// <summary>
        /// JSON body the download endpoint sends instead of the archive while the packet is not
        /// ready. Only DelayTime is read, to space out the retries.
        /// </summary>
        private class DownloadPacketResponse
        {
            public string Error { get; }
            public int DelayTime { get; }
            public string ContentType { get; set; }

            [JsonConstructor]
            public DownloadPacketResponse(string error, int delay_time)
            {
                this.Error = error;
                this.DelayTime = delay_time;
            }
        }

        /// <summary>
        /// The entries are const fields, so they already have their values here even though they
        /// are declared below.
        /// </summary>
        private static string[] MANAGED_CLOUD_EXTENSIONS = { ZIP_FILE_EXTENSION, TAR_FILE_EXTENSION, LZMA_FILE_EXTENSION };
        private const string ZIP_FILE_EXTENSION = ".zip";
        private const string TAR_FILE_EXTENSION = ".tar";
        private const string LZMA_FILE_EXTENSION = ".lzma";
        /// <summary>
        /// Name of the JSON file written inside a top-level folder of the unpacked content, holding
        /// the packet file info for that folder.
        /// </summary>
        public const string FILES_INFO = ".filesInfo.txt";
        private const string VERSION_PREFIX = "v";
        private const string SEPARATOR = "_";
        private const string PACKAGE_FILE_VERSION_PREFIX = "_v";

        public static string CATEGORY_CLONING = "cloning"; // Do not translate
        public static string CATEGORY_CONFIGURATIONS = "configurations"; // Do not translate
        public static string CATEGORY_LOGO = "logo"; // Do not translate
        public static string CATEGORY_DOCS = "docs"; // Do not translate
        public static string CATEGORY_FIRMWARE = "firmware"; // Do not translate
        public static string CATEGORY_I18N = "i18n"; // Do not translate
        public static string CATEGORY_MULTISTATE = "multistate"; // Do not translate
        public static string CATEGORY_VARIABLES_MODEL = "variables-model"; // Do not translate
        public static string CATEGORY_DATA_PRESENTATION = "data-presentation"; // Do not translate
        public static string CATEGORY_PROFILES = "profiles"; // Do not translate
        public static string CATEGORY_CWEB = "cweb"; // Do not translate

        /// <summary>
        /// Extracts the zip into ProductPath/tmp, replaces VersionFolder with the first directory
        /// found in the extracted content and deletes the zip file. Returns the exception message
        /// if replacing the folder fails, otherwise null; EnsureWorkspacePackage treats a non-null
        /// result as an unpack failure.
        /// </summary>
        private static string UnzipFile(WorkspacePathsProvider pathsProvider, string zipFile)
        {
            string errorMessage = null;
            if (zipFile != null)
            {
                string tmpVersionPath = PathUtils.Combine(new[] { pathsProvider.ProductPath, "tmp" });
                if (Directory.Exists(tmpVersionPath))
                {
                    // Removes leftovers of an earlier run so extraction starts from an empty
                    // folder and First() below sees only this archive's content.
                    Directory.Delete(tmpVersionPath, true);
                }

                bool validZipFile = false;

                var extractResponse = ZipUtils.ExtractZipFile(zipFile, tmpVersionPath, null);

                validZipFile = extractResponse.Success;

                if (validZipFile)
                {
                    try
                    {
                        if (Directory.Exists(pathsProvider.VersionFolder))
                        {
                            Directory.Delete(pathsProvider.VersionFolder, true);
                        }

                        // The archive's single top-level folder, not tmp itself, becomes
                        // VersionFolder. An archive with no directory makes First() throw, and the
                        // catch handles it.
                        Directory.Move(Directory.EnumerateDirectories(tmpVersionPath).First(), pathsProvider.VersionFolder);

                        if (Directory.Exists(tmpVersionPath))
                        {
                            Directory.Delete(tmpVersionPath, true);
                        }
                    }
                    catch (Exception exception)
                    {
                        validZipFile = false;
                        errorMessage = exception.Message;
                    }
                }

                // A partial extraction is removed so the next run starts clean. If the move
                // failed, the old VersionFolder has already been deleted above.
                if (!validZipFile && Directory.Exists(tmpVersionPath))
                {
                    Directory.Delete(tmpVersionPath, true);
                }
                // The archive is deleted on every path that reaches here, so GetLocalPackages will
                // not offer it again.
                if (zipFile != null) File.Delete(zipFile);
            }
            return errorMessage;
        }

        /// <summary>
        /// Decompresses the lzma file into a tar with the same base name, deletes the lzma file and
        /// passes the tar to UntarFile. Example: VersionFolder.lzma becomes VersionFolder.tar. A
        /// failed decompression shows up only as the tar file being missing afterwards.
        /// </summary>
        private static string UntarLZMAFile(WorkspacePathsProvider pathsProvider, string lzmaFile)
        {
            string tarFile = Path.ChangeExtension(lzmaFile, TAR_FILE_EXTENSION);

            if (lzmaFile != null)
            {
                try
                {
                    LZMAUtils.Decompress(lzmaFile, tarFile, null);
                }
                catch
                {
                    //Lidando com arquivo inválido
                    if (File.Exists(tarFile))
                    {
                        // A partly written tar is removed so the existence check below reports the
                        // failure.
                        File.Delete(tarFile);
                    }
                }
                if (File.Exists(lzmaFile))
                {
                    File.Delete(lzmaFile);
                }
                if (!File.Exists(tarFile))
                {
                    return "invalid *.lzma file";
                }
                else
                {
                    return UntarFile(pathsProvider, tarFile);
                }
            }
            return null;
        }

        /// <summary>
        /// Writes each tar entry under ProductPath/tmp and then moves the whole tmp folder to
        /// VersionFolder. Unlike UnzipFile, the archive root itself becomes the version folder.
        /// Deletes the tar at the end and returns an error message or null.
        /// </summary>
        private static string UntarFile(WorkspacePathsProvider pathsProvider, string tarFile)
        {
            string errorMessage = null;
            if (tarFile != null)
            {
                string tmpVersionPath = PathUtils.Combine(new[] { pathsProvider.ProductPath, "tmp" });
                if (Directory.Exists(tmpVersionPath))
                {
                    Directory.Delete(tmpVersionPath, true);
                }

                bool validZipFile = true;
                try
                {
                    var tarArchive = new ObvaVex.Utils.TarArchive(tarFile);
                    foreach (var fileInTar in tarArchive.Files)
                    {
                        string filePath = PathUtils.Combine(new[] { tmpVersionPath, fileInTar.Name });
                        // Entry names that resolve outside tmp, such as ../x or absolute paths,
                        // abort the whole extraction through the catch below.
                        if (!IsInsideFolder(tmpVersionPath, filePath))
                        {
                            throw new InvalidDataException("invalid entry name in *.tar file: " + fileInTar.Name);
                        }
                        // Entries can sit in nested folders, so the parent directory is created
                        // for each file.
                        Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                        File.WriteAllBytes(filePath, fileInTar.Content);
                    }
                }
                catch(Exception exception)
                {
                    validZipFile = false;
                    errorMessage = exception.Message;
                }

                if (validZipFile)
                {
                    try
                    {
                        if (Directory.Exists(pathsProvider.VersionFolder))
                        {
                            Directory.Delete(pathsProvider.VersionFolder, true);
                        }

                        // After the move tmp no longer exists, so the delete below normally has
                        // nothing to do.
                        Directory.Move(tmpVersionPath, pathsProvider.VersionFolder);

                        if (Directory.Exists(tmpVersionPath))
                        {
                            Directory.Delete(tmpVersionPath, true);
                        }
                    }
                    catch (Exception exception)
                    {
                        validZipFile = false;
                        errorMessage = exception.Message;
                    }
                }

                if (!validZipFile && Directory.Exists(tmpVersionPath))
                {
                    Directory.Delete(tmpVersionPath, true);
                }
                if (tarFile != null) File.Delete(tarFile);
            }
            return errorMessage;
        }

        /// <summary>
        /// Asks the content service for the packets matching this product, version and machine, and
        /// returns the first one after sorting. Returns null when offline, on a non-OK status, or
        /// on an exception, which is logged.
        /// </summary>
        private static PacketResponse ListPackets(WorkspacePathsProvider pathsProvider, string environment, string tenant, string token)
        {
            try
            {
                if (!IoC.Instance.Resolve<IPlatformService>().IsConnected(5000))
                    return null;
                // A null environment is sent as PROD. The call blocks on .Result.
                using (var hrm = ContentManagerApi.ListPackets(pathsProvider.OemId, pathsProvider.ProductId, pathsProvider.ProjectVersion, pathsProvider.MachineCode, environment ?? "PROD", tenant, token).Result)
                {
                    if (hrm.StatusCode == HttpStatusCode.OK)
                    {
                        // The second OrderByDescending re-sorts the whole sequence, and LINQ
                        // sorting is stable. The result is therefore ordered by ProjectVersion,
                        // and by RevisionCode among equal versions, both compared as strings.
                        var packets = JsonConvert.DeserializeObject<PacketResponse[]>(hrm.Content.ReadAsStringAsync().Result).OrderByDescending(p => p.RevisionCode).OrderByDescending(p => p.ProjectVersion);
                        return packets.FirstOrDefault();
                    }
                }
            }
            catch (Exception exception)
            {
                DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {CommissioningStrings.DiagnosisInfo}:{exception.Message}{Environment.NewLine}{exception.StackTrace}");
            }
            return null;
        }

        /// <summary>
        /// Asks the service to build a download for the given categories and tags. Returns null on
        /// a non-OK status or an exception, which EnsureWorkspacePackage reports as DownloadFailed.
        /// </summary>
        private static PreparePacketResponse PreparePacket(WorkspacePathsProvider pathsProvider, int packetRevisionID, IEnumerable<string> categories, IEnumerable<string> tags, string tenant, string token, string apptype)
        {
            try
            {
                using (var hrm = ContentManagerApi.PreparePacket(packetRevisionID, categories, tags, tenant, token, apptype).Result)
                {
                    if (hrm.StatusCode == HttpStatusCode.OK)
                    {
                        return JsonConvert.DeserializeObject<PreparePacketResponse>(hrm.Content.ReadAsStringAsync().Result);
                    }
                }
            }
            catch (Exception exception)
            {
                DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {CommissioningStrings.DiagnosisInfo}:{exception.Message}{Environment.NewLine}{exception.StackTrace}");
            }
            return null;
        }

        /// <summary>
        /// Same request shape as PreparePacket, but returns the file list. A null result only means
        /// no FILES_INFO files are written.
        /// </summary>
        private static PacketFileInfoResponse GetPacketFileInfo(WorkspacePathsProvider pathsProvider, int packetRevisionID, IEnumerable<string> categories, IEnumerable<string> tags, string tenant, string token, string apptype)
        {
            try
            {
                using (var hrm = ContentManagerApi.GetPacketFileInfo(packetRevisionID, categories, tags, tenant, token, apptype).Result)
                {
                    if (hrm.StatusCode == HttpStatusCode.OK)
                    {
                        return JsonConvert.DeserializeObject<PacketFileInfoResponse>(hrm.Content.ReadAsStringAsync().Result);
                    }
                }
            }
            catch (Exception exception)
            {
                DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {CommissioningStrings.DiagnosisInfo}:{exception.Message}{Environment.NewLine}{exception.StackTrace}");
            }
            return null;
        }

        /// <summary>
        /// Makes sure VersionFolder holds an unpacked package with a manifest. When online, it
        /// downloads a new packet if nothing is installed or update is set. Returns null on
        /// success, otherwise a localized message. idiom becomes a target_ tag, languages become
        /// lang_ tags, and target completes categories ending in '-' and is sent as apptype.
        /// </summary>
        public static string EnsureWorkspacePackage(WorkspacePathsProvider pathsProvider, LoadingOperation operation, bool update, string idiom, string target, string[] categories, string[] languages, string environment, string tenant, string token)
        {
            // Removes a version folder that has no manifest. If a lock survived an unfinished run,
            // it also removes every VersionFolder.* file, the lock included.
            DeleteInvalidPackageFolder(pathsProvider);
            DeleteInvalidPackages(pathsProvider);
            // Creates the empty lock file that marks this run as in progress; only the success
            // branch at the end deletes it.
            if (!File.Exists(pathsProvider.PackageLockFilePath))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(pathsProvider.PackageLockFilePath));
                using (var file = new StreamWriter(pathsProvider.PackageLockFilePath))
                {
                    file.Close();
                }
            }

            PacketFileInfoResponse packetInfo = null;
            var platform = IoC.Instance.Resolve<IPlatformService>();
            var registry = IoC.Instance.Resolve<IRegistryService>();
            if (platform.IsConnected(5000))
            {
                try
                {
                    var r_local = GetCurrentRevision(pathsProvider);
                    var r_package = GetLocalPackageRevision(pathsProvider);
                    // A package info whose version or revision differs from the manifest means a
                    // package was downloaded but not unpacked. The installed folder is then
                    // dropped and the package becomes the local state, to be unpacked below.
                    // Otherwise stray package files are removed, keeping the lock.
                    if (r_package != null && ((r_local?.ProjectVersion != r_package?.ProjectVersion) || (r_local?.PackageRevision != r_package?.PackageRevision)))
                    {
                        if (Directory.Exists(pathsProvider.VersionFolder))
                        {
                            Directory.Delete(pathsProvider.VersionFolder, true);
                        }
                        r_local = r_package;
                    }
                    else
                    {
                        DeletePackages(pathsProvider);
                    }
                    // With no local revision a download is always attempted; with one, only when
                    // update is set.
                    if (r_local == null || update)
                    {
                        var packet = ListPackets(pathsProvider, environment, tenant, token);
                        if (packet != null)
                        {
                            // Downloads only when the server packet differs from the local one in
                            // version or revision, compared case-insensitively.
                            if ((r_local == null) || (string.Compare(r_local.ProjectVersion, packet.ProjectVersion, true) != 0) || (string.Compare(r_local.PackageRevision, packet.RevisionCode, true) != 0))
                            {
                                operation?.PushState(CommissioningStrings.Downloading);

                                // Package info is saved before downloading and becomes the
                                // manifest only after a successful unpack.
                                var manifest = ProductManifest.Create();
                                manifest.PackageMeaningufulName = packet.Description;
                                manifest.PackageRevision = packet.RevisionCode;
                                manifest.MachineCode = packet.MachineCode;
                                manifest.OemID = packet.OemId;
                                manifest.ProjectID = packet.ProjectId;
                                manifest.ProjectVersion = packet.ProjectVersion;
                                manifest.Save(pathsProvider.PackageInfoFilePath);

                                // Example: languages {en, pt} and idiom tablet give lang_en,
                                // lang_pt, target_tablet, lang_default.
                                var tags = new List<string>();
                                if (languages != null)
                                {
                                    languages.ForEach(lang => { tags.Add("lang_" + lang); });
                                }

                                if (idiom != null)
                                {
                                    tags.Add("target_" + idiom);
                                }
                                
                                tags.Add("lang_default");

                                // Example: with target x1, category firmware- becomes firmware-x1
                                // and logo stays logo. If target or categories is null, no
                                // categories are sent.
                                var categoryList = (target != null && categories != null) ? categories.Select(c => c.EndsWith("-") ? c + target : c).ToList() : new List<string>();

                                var preparation = PreparePacket(pathsProvider, packet.PacketRevisionID, categoryList, tags, tenant, token, target);
                                if (preparation == null)
                                {
                                    operation?.PopState();
                                    return CommissioningStrings.DownloadFailed;
                                }

                                packetInfo = GetPacketFileInfo(pathsProvider, packet.PacketRevisionID, categoryList, tags, tenant, token, target);

                                // Waits the server-suggested DelayTime, multiplied by 1000, before
                                // the first download request.
                                if (preparation.DelayTime > 0) TaskUtils.Delay(preparation.DelayTime * 1000);

                                HttpResponseMessage hrm = null;
                                try
                                {
                                    hrm = ContentManagerApi.DownloadPacket(preparation.PacketDownloadID, tenant, token).Result;
                                    // A non-OK status is not treated as an error here; the flow
                                    // goes on to unpack whatever package is already on disk.
                                    if (hrm.StatusCode == HttpStatusCode.OK)
                                    {
                                        // A JSON body means the archive is not ready yet. Each
                                        // pass waits the delay it carries and asks again, at most
                                        // three times.
                                        for (int count = 0; (count < 3) && (hrm.Content.Headers.ContentType.MediaType == "application/json"); count++)
                                        {
                                            TaskUtils.Delay(JsonConvert.DeserializeObject<DownloadPacketResponse>(hrm.Content.ReadAsStringAsync().Result).DelayTime * 1000);
                                            hrm.Dispose();
                                            hrm = ContentManagerApi.DownloadPacket(preparation.PacketDownloadID, tenant, token).Result;
                                        }

                                        // Still not ready after the retries, so package files are
                                        // removed and the call gives up; the finally below still
                                        // pops the state.
                                        if (hrm.Content.Headers.ContentType.MediaType == "application/json")
                                        {
                                            DeletePackages(pathsProvider);

                                            return CommissioningStrings.DownloadFailed;
                                        }

                                        // The extension comes from the media subtype. Example:
                                        // application/zip gives zip and a download path of
                                        // VersionFolder.zip.tmp.
                                        var extension = hrm.Content.Headers.ContentType.MediaType.Split('/').Last();
                                        var tmpFileName = pathsProvider.VersionFolder + "." + extension + ".tmp";
                                        Directory.CreateDirectory(Path.GetDirectoryName(tmpFileName));
                                        using (var file = File.Create(tmpFileName))
                                        {
                                            hrm.DownloadAsync(file, operation).Wait();
                                            file.FlushAsync().Wait();
                                            file.Close();
                                        }
                                        // The download is kept only if its size equals
                                        // Content-Length, and a missing header never matches.
                                        // Dropping .tmp then yields, for example,
                                        // VersionFolder.zip, which GetLocalPackages picks up.
                                        if (File.Exists(tmpFileName) && (new FileInfo(tmpFileName).Length == hrm.Content.Headers.ContentLength))
                                        {
                                            FileUtils.MoveSafe(tmpFileName, Path.ChangeExtension(tmpFileName, null));
                                        }
                                        else
                                        {
                                            return CommissioningStrings.DownloadFailed;
                                        }
                                    }
                                }
                                finally
                                {
                                    // Runs on each exit from the download block, including the
                                    // early returns, so the state pushed above is popped.
                                    operation?.PopState();
                                    hrm?.Dispose();
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // Any exception in the online phase, from network or file work, ends the call
                    // with DownloadFailed and leaves the lock in place.
                    return CommissioningStrings.DownloadFailed;
                }
            }

            // Runs both online and offline; offline, only packages already on disk are used.
            var files = GetLocalPackages(pathsProvider);
            if (files != null && files.Count() > 0)
            {
                // All candidates share the VersionFolder base name, so the choice depends on the
                // extension. Example: with both .zip and .lzma present, .zip is taken.
                var zipFile = files.OrderByDescending(item => item).FirstOrDefault();
                try
                {
                    string unpackError = null;
                    // The unpack helpers delete the archive themselves and return an error text
                    // rather than throwing. That text is rethrown here so one catch handles both
                    // kinds of failure.
                    switch (Path.GetExtension(zipFile))
                    {
                        case ZIP_FILE_EXTENSION:
                            unpackError = UnzipFile(pathsProvider, zipFile);
                            break;
                        case LZMA_FILE_EXTENSION:
                            unpackError = UntarLZMAFile(pathsProvider, zipFile);
                            break;
                        case TAR_FILE_EXTENSION:
                            unpackError = UntarFile(pathsProvider, zipFile);
                            break;
                    }
                    if (unpackError != null)
                    {
                        throw new InvalidDataException(unpackError);
                    }

                    // Moving the package info onto the manifest path marks the install as complete
                    // for DeleteInvalidPackageFolder and for the final check below.
                    if (Directory.Exists(pathsProvider.VersionFolder) && File.Exists(pathsProvider.PackageInfoFilePath))
                    {
                        if (File.Exists(pathsProvider.ManifestFilePath))
                        {
                            File.Delete(pathsProvider.ManifestFilePath);
                        }
                        FileUtils.MoveSafe(pathsProvider.PackageInfoFilePath, pathsProvider.ManifestFilePath);
                    }
                }
                catch
                {
                    if (File.Exists(zipFile))
                    {
                        File.Delete(zipFile);
                    }
                    return CommissioningStrings.UnzipFailed;
                }
            }
            // packetInfo is set only when a download ran in this call.
            if(packetInfo != null)
            {
                // Groups files by the first segment of PacketPath, split on
                // Path.DirectorySeparatorChar only, and writes one FILES_INFO per group. Example:
                // docs/a.pdf and docs/b.pdf give VersionFolder/docs/.filesInfo.txt listing both. A
                // path with no segment goes under the empty key, which is VersionFolder itself.
                packetInfo.FileListInfo.GroupBy(f => f.PacketPath.Split(new char[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries).FirstOrDefault() ?? "").ForEach(g =>
                {
                    var infoFilePath = Path.Combine(pathsProvider.VersionFolder, g.Key, FILES_INFO);
                    // Skips a group whose folder was not in the unpacked content or that would
                    // resolve outside VersionFolder.
                    if (IsInsideFolder(pathsProvider.VersionFolder, infoFilePath) && Directory.Exists(Path.GetDirectoryName(infoFilePath)))
                    {
                        File.WriteAllText(infoFilePath, JsonConvert.SerializeObject(new PacketFileInfoResponse(g.ToArray())));
                    }
                });
            }

            // Success needs the manifest, and only here is the lock removed.
            if (File.Exists(pathsProvider.ManifestFilePath) && File.Exists(pathsProvider.PackageLockFilePath))
            {
                File.Delete(pathsProvider.PackageLockFilePath);
                return null;
            }
            else
            {
                // Without a manifest the folder is treated as invalid and removed; the message
                // returned then depends on connectivity.
                if (Directory.Exists(pathsProvider.VersionFolder))
                {
                    Directory.Delete(pathsProvider.VersionFolder, true);
                }
                if (!platform.IsConnected(5000))
                {
                    return CommissioningStrings.UnableToDownloadContent + Environment.NewLine + CommissioningStrings.PleaseCheckYourInternetConnection;
                }
                else
                {
                    return CommissioningStrings.InvalidContent;
                }
            }
        }

        /// <summary>
        /// The trailing separator stops a sibling such as tmp2 from counting as inside tmp. Both
        /// paths are made absolute first, and the comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            var fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Revision of the unpacked content, read from ManifestFilePath; callers treat null as
        /// nothing installed.
        /// </summary>
        public static ProductManifest GetCurrentRevision(WorkspacePathsProvider pathsProvider)
        {
            return ProductManifest.Load(pathsProvider.ManifestFilePath);
        }

        /// <summary>
        /// Revision of the last downloaded package, which may not be unpacked yet, read from
        /// PackageInfoFilePath.
        /// </summary>
        public static ProductManifest GetLocalPackageRevision(WorkspacePathsProvider pathsProvider)
        {
            return ProductManifest.Load(pathsProvider.PackageInfoFilePath);
        }

        /// <summary>
        /// A version folder without a manifest is treated as left over from an interrupted run and
        /// is removed.
        /// </summary>
        public static void DeleteInvalidPackageFolder(WorkspacePathsProvider pathsProvider)
        {
            if (Directory.Exists(pathsProvider.VersionFolder))
            {
                if (!File.Exists(pathsProvider.ManifestFilePath)) // A partial downloaded version was found
                {
                    Directory.Delete(pathsProvider.VersionFolder, true);
                }
            }
        }

        /// <summary>
        /// A lock that exists at this point belongs to a run that did not finish, so all package
        /// files and the lock itself are cleared.
        /// </summary>
        public static void DeleteInvalidPackages(WorkspacePathsProvider pathsProvider)
        {
            if (File.Exists(pathsProvider.PackageLockFilePath))
            {
                DeletePackages(pathsProvider, true);
            }
        }

        /// <summary>
        /// Deletes each file in ProductPath whose path starts with VersionFolder plus a dot, such
        /// as VersionFolder.zip or VersionFolder.zip.tmp. The lock file is kept unless FullClear is
        /// set.
        /// </summary>
        public static void DeletePackages(WorkspacePathsProvider pathsProvider, bool FullClear=false)
        {
            if (Directory.Exists(pathsProvider.ProductPath))
            {
                Directory.GetFiles(pathsProvider.ProductPath).Where(file => file.StartsWith(pathsProvider.VersionFolder + ".")).ForEach(file => { if (FullClear || file != pathsProvider.PackageLockFilePath) File.Delete(file); });
            }
        }

        /// <summary>
        /// Example: v1.2 gives 1.2. M100_v1.2 gives 1.2, the text after the last _v. A name
        /// matching neither pattern gives null, and a v-prefixed name containing _ takes the second
        /// branch.
        /// </summary>
        public static string GetVersionFromName(string name)
        {
            if (name.StartsWith(VERSION_PREFIX) && !name.Contains(SEPARATOR))
            {
                return name.Substring(VERSION_PREFIX.Length);
            }
            else if (name.Contains(PACKAGE_FILE_VERSION_PREFIX))
            {
                return name.Split(new string[] { PACKAGE_FILE_VERSION_PREFIX }, StringSplitOptions.None).Last();
            }
            return null;
        }

        /// <summary>
        /// Example: M100_v1.2 gives M100. The cut is made at the last underscore, not at _v.
        /// </summary>
        public static string GetMachineCodeFromName(string name)
        {
            if (name.Contains(PACKAGE_FILE_VERSION_PREFIX))
            {
                return name.Substring(0, name.LastIndexOf(SEPARATOR));
            }
            return null;
        }

        /// <summary>
        /// Scans the cloud cache for folders named oemId plus one character plus productId, each id
        /// as long as a GUID string (36 characters, 73 in total). It builds one paths provider per
        /// version subfolder and per package or lock file, then merges duplicates.
        /// </summary>
        public static IList<WorkspacePathsProvider> GetAllLocalManagedPaths()
        {
            var paths = new List<WorkspacePathsProvider>();
            int guidLength = Guid.Empty.ToString().Length;
            foreach (var dir in Directory.GetDirectories(CommissioningConstants.CloudCacheDir, "*", SearchOption.TopDirectoryOnly))
            {
                var dirName = Path.GetFileName(dir);
                if (dirName.Length == guidLength * 2 + 1)
                {
                    var oemId = dirName.Substring(0, guidLength);
                    var productId = dirName.Substring(dirName.Length - guidLength);
                    foreach (var direcotry in Directory.GetDirectories(dir, "*", SearchOption.TopDirectoryOnly))
                    {
                        var pathsProvider = new WorkspacePathsProvider() { AppFolder = CommissioningConstants.CloudCacheDir };
                        pathsProvider.SetProductPath(oemId, productId, GetVersionFromName(Path.GetFileName(direcotry)), GetMachineCodeFromName(Path.GetFileName(direcotry)));
                        paths.Add(pathsProvider);
                    }
                    foreach (var file in Directory.GetFiles(dir, "*", SearchOption.TopDirectoryOnly))
                    {
                        // A package file counts only when a .xml file with the same base name sits
                        // beside it; lock files count on their own.
                        if (MANAGED_CLOUD_EXTENSIONS.Any(extension => Path.GetExtension(file) == extension && File.Exists(Path.ChangeExtension(file, ".xml"))) || Path.GetExtension(file) == ".lock")
                        {
                            var pathsProvider = new WorkspacePathsProvider() { AppFolder = CommissioningConstants.CloudCacheDir };
                            // Example: M100_v1.2.zip gives version 1.2 and machine code M100.
                            pathsProvider.SetProductPath(oemId, productId, GetVersionFromName(Path.GetFileNameWithoutExtension(file)), GetMachineCodeFromName(Path.GetFileNameWithoutExtension(file)));
                            paths.Add(pathsProvider);
                        }
                    }
                }
            }
            // Keeps the first provider for each combination of oem, product, version and machine.
            return paths.DistinctBy(item => item.OemId + "-" + item.ProductId + "-" + item.ProjectVersion + "-" + item.MachineCode).ToList();
        }

        /// <summary>
        /// Returns files whose path without extension is exactly VersionFolder and whose extension
        /// is zip, tar or lzma. VersionFolder.zip.tmp does not match, because removing .tmp leaves
        /// VersionFolder.zip.
        /// </summary>
        public static IList<string> GetLocalPackages(WorkspacePathsProvider pathsProvider)
        {
            if (Directory.Exists(pathsProvider.ProductPath))
            {
                return Directory.GetFiles(pathsProvider.ProductPath).Where(file => Path.ChangeExtension(file, null) == pathsProvider.VersionFolder && MANAGED_CLOUD_EXTENSIONS.Any(extension => Path.GetExtension(file) == extension)).ToList();
            }
            return new List<string>();
        }

        /// <summary>
        /// Returns true when the server's first packet differs in version or revision from the
        /// local state; PacketRevisionID is -1 when no packet is listed. Unlike
        /// EnsureWorkspacePackage, a downloaded package counts as local only when no lock remains.
        /// </summary>
        public static bool UpdateAvailable(WorkspacePathsProvider pathsProvider, out int PacketRevisionID, string environment, string tenant, string token)
        {
            var r_local = GetCurrentRevision(pathsProvider);

            var r_package = GetLocalPackageRevision(pathsProvider);
            if (r_package != null)
            {
                if ((r_local?.ProjectVersion != r_package?.ProjectVersion) || (r_local?.PackageRevision != r_package?.PackageRevision))
                {
                    //Permite ignorar versões atualizadas caso já tenham sido baixadas
                    if (!File.Exists(pathsProvider.PackageLockFilePath))
                    {
                        r_local = r_package;
                    }
                }
            }

            var packet = ListPackets(pathsProvider, environment, tenant, token);
            PacketRevisionID = packet?.PacketRevisionID ?? -1;
            return packet != null && ((r_local == null) || (string.Compare(r_local.ProjectVersion, packet.ProjectVersion, true) != 0) || (string.Compare(r_local.PackageRevision, packet.RevisionCode, true) != 0));
        }
    }
}
