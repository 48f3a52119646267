using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace ObvaVex.Tests
{
    /// <summary>
    /// What the tests need to start the stand-ins of stubs/ in-process: a free loopback port and the sample product
    /// </summary>
    internal static class StandIns
    {
        /// <summary>
        /// The sample product folder, found from this source file (the build output may lie elsewhere)
        /// </summary>
        public static readonly string SampleProduct = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(SourcePath()), "..", "..", "stubs", "SampleProduct"));

        private static string SourcePath([CallerFilePath] string path = null) => path;

        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
