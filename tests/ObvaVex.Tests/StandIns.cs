using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using ObvaVex.CloudServices;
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
}
