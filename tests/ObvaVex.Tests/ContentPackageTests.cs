using System;
using System.IO;
using System.Net;
using System.Threading;
using Newtonsoft.Json;
using ObvaVex.CloudServices;
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Components.Services;
using Xunit;

namespace ObvaVex.Tests
{
    /// <summary>
    /// The product package job: the app lists, prepares and downloads the sample product's package from the
    /// content-manager stand-in (stubs/ContentManager) and unpacks it into its version folder; crash logs are uploaded.
    /// </summary>
    [Collection("IoC")]
    public class ContentPackageTests : IDisposable
    {
        private static readonly string[] Categories =
        {
            WorkspacePackageProvider.CATEGORY_CONFIGURATIONS, WorkspacePackageProvider.CATEGORY_I18N,
            WorkspacePackageProvider.CATEGORY_PROFILES, WorkspacePackageProvider.CATEGORY_VARIABLES_MODEL, WorkspacePackageProvider.CATEGORY_DOCS
        };

        /// <summary>Uploads folder of the stand-in, started once before the first test</summary>
        private static readonly string Service = StandIns.ContentManagerUploads;
        private readonly string appFolder = Path.Combine(Path.GetTempPath(), "obvavex-cm-" + Guid.NewGuid().ToString("N"));
        private readonly WorkspacePathsProvider paths;

        public ContentPackageTests()
        {
            IoC.Reset();
            IoC.Instance.Register<IPlatformService, DefaultPlatformService>(true);
            IoC.Instance.Register<IRegistryService, StandIns.MemoryRegistry>(true);
            paths = new WorkspacePathsProvider { AppFolder = appFolder };
            paths.SetProductPath("5a3c1f0e-7d2b-4c8e-9f10-2b6d4e8a1c01", "9e4b2a71-3c5d-4f6e-8a9b-0c1d2e3f4a51", "1.0.0", "SAMPLE01");
        }

        public void Dispose()
        {
            IoC.Reset();
            if (Directory.Exists(appFolder))
                Directory.Delete(appFolder, true);
        }

        [Fact]
        public void PackageIsDownloadedUnpackedAndThenUpToDate()
        {
            Assert.True(WorkspacePackageProvider.UpdateAvailable(paths, out int revision, null, null, null));
            Assert.Equal(1, revision);

            Assert.Null(WorkspacePackageProvider.EnsureWorkspacePackage(paths, null, false, "mobile", "applica", Categories, new[] { "en" }, null, null, null));

            Assert.Equal("1", ProductManifest.Load(paths.ManifestFilePath).PackageRevision);
            Assert.Equal(13, ObvaVex.Targeting.CommissioningInfo.Load(Path.Combine(paths.MemoryLayoutFolder, "Sample.stc")).Parameters.Length);
            Assert.Equal("Service", SecuredData<ProfileData>.Load(Path.Combine(paths.ProfilesFolder, "Service.stprofile")).Name);
            var manuals = JsonConvert.DeserializeObject<WorkspacePackageProvider.PacketFileInfoResponse>(
                File.ReadAllText(Path.Combine(paths.DocumentsFolder, WorkspacePackageProvider.FILES_INFO)));
            Assert.Equal("manual", Assert.Single(manuals.FileListInfo).Keywords);
            Assert.False(Directory.Exists(paths.UIMobileFolder), "the UI category was not asked for");
            Assert.False(WorkspacePackageProvider.UpdateAvailable(paths, out revision, null, null, null));
        }

        [Fact]
        public void OtherProductHasNoPackage()
        {
            paths.SetProductPath("5a3c1f0e-7d2b-4c8e-9f10-2b6d4e8a1c01", "9e4b2a71-3c5d-4f6e-8a9b-0c1d2e3f4a51", "2.0.0", "SAMPLE01");

            Assert.NotNull(WorkspacePackageProvider.EnsureWorkspacePackage(paths, null, false, "mobile", "applica", Categories, new[] { "en" }, null, null, null));
            Assert.False(Directory.Exists(paths.VersionFolder));
        }

        [Fact]
        public void ExtraUploadStoresTheFile()
        {
            var file = Path.Combine(Path.GetTempPath(), "crash-" + Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(file, "crash");
            using (var response = ContentManagerApi.ExtraUpload(file, "CrashLogs/crash.txt", "tenant").Result)
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            File.Delete(file);

            Assert.Equal("crash", File.ReadAllText(Path.Combine(Service, "CrashLogs", "crash.txt")));
        }
    }
}
