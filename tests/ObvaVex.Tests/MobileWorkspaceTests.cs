using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using ObvaVex.Commissioning.Mobile.Services;
using ObvaVex.Communication;
using ObvaVex.Components.Services;
using Xunit;

namespace ObvaVex.Tests
{
    /// <summary>
    /// The mobile workspace jobs against the controller stand-in (stubs/Controller) and the content-manager stand-in:
    /// the workspace of the device is loaded over Modbus TCP with the product package, then monitored.
    /// </summary>
    [Collection("IoC")]
    public class MobileWorkspaceTests : IDisposable
    {
        private readonly string appFolder = Path.Combine(Path.GetTempPath(), "obvavex-mobile-" + Guid.NewGuid().ToString("N"));
        private readonly int tcpPort = StandIns.FreePort();
        private readonly CultureInfo culture = CultureInfo.DefaultThreadCurrentCulture;
        private readonly CultureInfo uiCulture = CultureInfo.DefaultThreadCurrentUICulture;
        private MobileWorkspace workspace;

        public MobileWorkspaceTests()
        {
            _ = StandIns.ContentManagerUploads;
            new Thread(() => Controller.Program.Main(new[] { "--product", StandIns.SampleProduct, "--tcp", tcpPort.ToString(), "--rtu", StandIns.FreePort().ToString() }))
            { IsBackground = true }.Start();
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", tcpPort).Dispose();
                    break;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }

            // As the app's start sets it from the phone's language
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.GetCultureInfo("en-US");
            IoC.Reset();
            StandIns.TempPlatformService.Folder = appFolder;
            IoC.Instance.Register<IPlatformService, StandIns.TempPlatformService>(true);
            IoC.Instance.Register<IRegistryService, StandIns.MemoryRegistry>(true);
            // No loading view without the app's views
            IoC.Instance.Resolve<ILoadingService>().Suspend();
        }

        public void Dispose()
        {
            workspace?.Channel?.Disconnect();
            CultureInfo.DefaultThreadCurrentCulture = culture;
            CultureInfo.DefaultThreadCurrentUICulture = uiCulture;
            IoC.Reset();
            if (Directory.Exists(appFolder))
                Directory.Delete(appFolder, true);
        }

        /// <summary>
        /// Connects as the wifi way of the connection page does and waits for the workspace to load
        /// </summary>
        private MobileWorkspace LoadOverTcp()
        {
            workspace = new MobileWorkspace();
            var loaded = new ManualResetEventSlim();
            workspace.LoadCompleted += (sender, e) => loaded.Set();
            var channel = new CommChannelTcp { TcpConfig = new TcpCfg { HostName = "127.0.0.1", HostPort = tcpPort } };
            Assert.Equal(Err.NoError, channel.Connect());

            workspace.LoadWorkspaceModbus(channel, false, false, false, null);

            Assert.True(loaded.Wait(30000), "the workspace was not loaded");
            return workspace;
        }

        [Fact]
        public void WorkspaceIsLoadedFromTheDeviceAndMonitored()
        {
            var workspace = LoadOverTcp();

            Assert.Equal(13, workspace.Workspace.Parameters.Count());
            Assert.Equal("Service", workspace.ActiveProfile.Name);
            for (int i = 0; i < 100 && !workspace.FirstMonitoringCompleted; i++)
                Thread.Sleep(100);
            Assert.Equal(21.5, workspace.Workspace.Parameters.First(p => p.Name == "Setpoint").ValueUnion.Value.REAL, 3);
        }
    }
}
