using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using ObvaVex.CloudServices;
using ObvaVex.Commissioning;
using ObvaVex.Commissioning.Mobile.Services;
using ObvaVex.Components.Services;

namespace ObvaVex.Tests
{
    /// <summary>
    /// What the tests need to start the stand-ins of stubs/ in-process (a free loopback port, the sample product, the
    /// content manager) and the app's data folder and registry kept apart for each test
    /// </summary>
    internal static class StandIns
    {
        /// <summary>
        /// The sample product folder, found from this source file (the build output may lie elsewhere)
        /// </summary>
        public static readonly string SampleProduct = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(SourcePath()), "..", "..", "stubs", "SampleProduct"));

        private static readonly Lazy<string> contentManager = new Lazy<string>(StartContentManager);

        /// <summary>
        /// The uploads folder of the content-manager stand-in, started at the first use and pointed at by ContentManagerApi
        /// </summary>
        public static string ContentManagerUploads => contentManager.Value;

        private static string SourcePath([CallerFilePath] string path = null) => path;

        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Waits until the condition, checked on the renderer stand-in's main thread, holds
        /// </summary>
        public static bool WaitOnMainThread(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !Xamarin.Forms.Platform.Host.FormsHost.OnMainThread(condition); i++)
                Thread.Sleep(50);
            return Xamarin.Forms.Platform.Host.FormsHost.OnMainThread(condition);
        }

        private static string StartContentManager()
        {
            int port = FreePort();
            var uploads = Path.Combine(Path.GetTempPath(), "obvavex-uploads-" + Guid.NewGuid().ToString("N"));
            new Thread(() => ContentManager.Program.Main(new[] { "--product", SampleProduct, "--port", port.ToString(), "--uploads", uploads }))
            { IsBackground = true }.Start();
            ContentManagerApi.BaseAddress = $"http://127.0.0.1:{port}/";
            for (int i = 0; i < 100 && ContentManagerApi.ListPackets("", "", "", "", "", null, null).ContinueWith(t => t.IsFaulted).Result; i++)
                Thread.Sleep(100);
            return uploads;
        }

        /// <summary>
        /// The app's data folder in a folder of the test
        /// </summary>
        public class TempPlatformService : DefaultPlatformService
        {
            public static string Folder;
            public override string ApplicationDataDirectory => Folder;
        }

        /// <summary>
        /// A registry kept in memory
        /// </summary>
        public class MemoryRegistry : BaseRegistryService
        {
            protected override RegistryData Deserialize() => new RegistryData();
            protected override void Serialize(RegistryData data) { }
        }
    }

    /// <summary>
    /// Base of the tests of the app's jobs: the app's data folder, UI culture and services set as the app's start sets
    /// them (no loading view without the app's views), the content manager started; the workspace closed and all put
    /// back at the end
    /// </summary>
    public abstract class AppTest : IDisposable
    {
        public const string OemID = "5a3c1f0e-7d2b-4c8e-9f10-2b6d4e8a1c01";
        public const string ProjectGUID = "9e4b2a71-3c5d-4f6e-8a9b-0c1d2e3f4a51";
        public const string Version = "1.0.0";
        public const string MachineCode = "SAMPLE01";

        protected readonly string appFolder = Path.Combine(Path.GetTempPath(), "obvavex-app-" + Guid.NewGuid().ToString("N"));
        private readonly CultureInfo culture = CultureInfo.DefaultThreadCurrentCulture;
        private readonly CultureInfo uiCulture = CultureInfo.DefaultThreadCurrentUICulture;
        protected MobileWorkspace workspace;

        protected AppTest()
        {
            _ = StandIns.ContentManagerUploads;
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.GetCultureInfo("en-US");
            IoC.Reset();
            StandIns.TempPlatformService.Folder = appFolder;
            CommissioningConstants.ApplicationDataDir = appFolder;
            IoC.Instance.Register<IPlatformService, StandIns.TempPlatformService>(true);
            IoC.Instance.Register<IRegistryService, StandIns.MemoryRegistry>(true);
            IoC.Instance.Resolve<ILoadingService>().Suspend();
        }

        public virtual void Dispose()
        {
            workspace?.Close(false).Wait();
            CommissioningConstants.ApplicationDataDir = null;
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = uiCulture;
            IoC.Reset();
            if (Directory.Exists(appFolder))
                Directory.Delete(appFolder, true);
        }

        protected static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(50);
            return condition();
        }

        /// <summary>
        /// Starts a stand-in's program on a thread and waits until its port answers
        /// </summary>
        protected static void Start(Action<string[]> main, int port, params string[] args)
        {
            new Thread(() => main(args)) { IsBackground = true }.Start();
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", port).Dispose();
                    return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
        }
    }
}
