/*
 * Background maintenance helpers: checking cloud content for package updates, and pushing queued
 * crash logs and device system error files through ContentManagerApi.ExtraUpload.
 * CheckForCloudUpdates walks the locally managed packages. It renews an expired content JWT before
 * asking whether each package has an update, and it stores the last notified version per product
 * in MobileSettingsService. Both upload methods share TryUploadFile. They delete a file only after
 * its upload succeeds and leave failed files in place for a later run. RemoveInvalidCharacters
 * strips file-name and path characters from a name.
 */
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Commissioning.Mobile.Services;
using ObvaVex.CloudServices;
using ObvaVex.Utils;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace ObvaVex.Commissioning.Mobile.Utils
{
    public static class ApplicationUtils
    {
        /// <summary>
        /// Returns true only when at least one package reports an available version that differs
        /// from the one stored for that product. An exception for one package is written to debug
        /// output, and the loop moves on to the next package. An exception outside the per-package
        /// handling returns whatever result was reached so far.
        /// </summary>
        public static bool CheckForCloudUpdates()
        {
            bool shouldNotify = false;

            try
            {
                WorkspacePackageProvider.GetAllLocalManagedPaths().ForEach(path =>
                {
                    try
                    {
                    var manifest = ProductManifest.Load(path.ManifestFilePath) ?? ProductManifest.Load(path.PackageInfoFilePath);

                    // The content credentials are read again for each package, and each read
                    // passes null as the fallback value.
                    MobileSettingsService mobileRegistry = new MobileSettingsService();
                    mobileRegistry.TryGetValue<string>("ContentEnvironment", out string welsaliaEnvironment, null);
                    mobileRegistry.TryGetValue<string>("ContentTenant", out string welsaliaTenant, null);
                    mobileRegistry.TryGetValue<string>("ContentUser", out string welsaliaUser, null);
                    mobileRegistry.TryGetValue<string>("ContentPassword", out string welsaliaPassword, null);
                    mobileRegistry.TryGetValue<string>("ContentToken", out string welsaliaJwtToken, null);
                    // The token is renewed only when it is present and its expiration date is
                    // already in the past (UTC). An empty token is passed on unchanged.
                    if (!string.IsNullOrWhiteSpace(welsaliaJwtToken))
                    {
                        if (MobileWorkspace.GetJwtExpirationDate(welsaliaJwtToken) < DateTime.UtcNow)
                        {
                            welsaliaJwtToken = MobileWorkspace.WelsaliaLogin(mobileRegistry, welsaliaTenant, welsaliaUser, welsaliaPassword);
                        }
                    }

                    if (WorkspacePackageProvider.UpdateAvailable(path, out int availableVersion, welsaliaEnvironment, welsaliaTenant, welsaliaJwtToken))
                    {
                        mobileRegistry.TryGetValue<int>(RegistryKeys.GetProductKey("ContentUpdateCheck", path.OemId, path.ProductId, path.ProjectVersion), out int notifiedAvailableVersion, 0);
                        // Worked example: a stored value of 0 (nothing stored yet) and an
                        // availableVersion of 5 triggers a notification and stores 5. A later
                        // check that finds version 5 again stays silent until a different version
                        // appears.
                        if (notifiedAvailableVersion != availableVersion)
                        {
                            shouldNotify = true;
                            mobileRegistry.TrySetValue<int>(RegistryKeys.GetProductKey("ContentUpdateCheck", path.OemId, path.ProductId, path.ProjectVersion), availableVersion);
                        }
                    }
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Debug.WriteLine(ex);
                    }
                });
            }
            catch
            {
            }

            return shouldNotify;
        }

        public static bool UploadCrashLogs()
        {
            string shadowLogDir = PathUtils.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "CrashLogsQueue");

            if (!Directory.Exists(shadowLogDir))
            {
                return true;
            }

            var files = Directory.GetFiles(shadowLogDir, "*.txt").OrderBy(f => f).ToList();

            if (files == null || files.Count == 0)
            {
                return true;
            }

            bool result = true;

            foreach (var file in files)
            {
                var reportUploaded = TryUploadFile(file, PathUtils.Combine("crash-logs", Path.GetFileName(file)));
                if (reportUploaded)
                {
                    // After a successful upload, every file in the folder with the same base name
                    // is deleted regardless of extension. For example, uploading 001.txt also
                    // removes 001.log beside it.
                    foreach (var f in Directory.GetFiles(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file) + ".*"))
                    {
                        System.IO.File.Delete(f);
                    }
                }
                else
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Follows the same contract as UploadCrashLogs, for .xml files in
        /// MyDocuments/DeviceSystemErrors. The differences: only the uploaded file itself is
        /// deleted, and files are taken in the order Directory.GetFiles returns them.
        /// </summary>
        public static bool UploadDeviceSystemErrors()
        {
            string shadowLogDir = PathUtils.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "DeviceSystemErrors");

            if (!Directory.Exists(shadowLogDir))
            {
                return true;
            }

            var files = Directory.GetFiles(shadowLogDir, "*.xml").ToList();

            if (files == null || files.Count == 0)
            {
                return true;
            }

            bool result = true;

            foreach (var file in files)
            {
                if (TryUploadFile(file, PathUtils.Combine("device-system-errors", Path.GetFileName(file))))
                    File.Delete(file);
                else
                    result = false;
            }

            return result;
        }

        public static string RemoveInvalidCharacters(string nameToCheck)
        {
            // Builds one regex character class from both invalid-character sets and removes every
            // match. A null name becomes an empty string.
            string invalidChars = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
            Regex insecureCharacters = new Regex(string.Format("[{0}]", Regex.Escape(invalidChars)));
            return insecureCharacters.Replace(nameToCheck ?? string.Empty, "");
        }

        /// <summary>
        /// Blocks on the async upload and on reading the response. Success requires both HTTP 200
        /// and a non-blank Success field in the JSON body. Any exception, such as a network failure
        /// or an unparsable body, gives false.
        /// </summary>
        private static bool TryUploadFile(string filePath, string destinationFolderName)
        {
            bool success = false;

            try
            {
                // When no public tenant is configured, a fixed fallback tenant is used.
                using (var response = ContentManagerApi.ExtraUpload(filePath, destinationFolderName, ApplicationSettings.WelsaliaPublicTenant ?? "shared.tenant.example").Result)
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        success = !string.IsNullOrWhiteSpace(JsonConvert.DeserializeObject<ExtraUploadResponse>(response.Content.ReadAsStringAsync().Result).Success);
                    }
                }
            } catch
            {
                success = false;
            }

            return success;
        }
    }
}
