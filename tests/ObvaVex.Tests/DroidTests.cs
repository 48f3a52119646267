using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Android.App;
using Android.Content;
using ObvaVex.Commissioning;
using ObvaVex.Commissioning.Mobile.Droid;
using ObvaVex.Commissioning.Mobile.Services;
using ObvaVex.Communication;
using ObvaVex.Commissioning.Mobile.UI.Views;
using ObvaVex.Components.Services;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Host;
using Xunit;

namespace ObvaVex.Tests
{
    /// <summary>
    /// The Android part on the Android host stand-in (stubs/Android): the brand's main activity starts the app.
    /// </summary>
    [Collection("IoC")]
    public class DroidTests : IDisposable
    {
        private readonly string dataFolder = Path.Combine(Path.GetTempPath(), "obvavex-droid-" + Guid.NewGuid().ToString("N"));

        public DroidTests()
        {
            AndroidHost.DataDirectory = dataFolder;
        }

        public void Dispose()
        {
            IoC.Reset();
            CommissioningConstants.ApplicationDataDir = null;
        }

        private static bool WaitFor(Func<bool> condition) => StandIns.WaitOnMainThread(condition);

        [Fact]
        public void MainActivityRegistersThePlatformServicesAndShowsTheLandingPage()
        {
            var activity = new MainActivity { Intent = new Intent() };
            activity.PerformCreate(null);

            Assert.IsType<DroidPlatformService>(IoC.Instance.Resolve<IPlatformService>());
            Assert.IsType<DroidDialogService>(IoC.Instance.Resolve<IDialogService>());
            Assert.StartsWith(dataFolder, CommissioningConstants.ApplicationDataDir);
            // The disclaimer until the EULA is accepted (the phone's settings keep it), then the connection page
            Assert.True(WaitFor(() => Xamarin.Forms.Application.Current.MainPage is DisclaimerView
                || ((Xamarin.Forms.Application.Current.MainPage as MasterDetailPage)?.Detail as NavigationPage)?.CurrentPage is ConnectionView));
        }

        [Fact]
        public void NfcWayReadsTheSampleTagAndKeepsEditsForTheTag()
        {
            _ = StandIns.ContentManagerUploads;
            var activity = new MainActivity { Intent = new Intent() };
            activity.PerformCreate(null);
            activity.PerformResume();
            var nfc = IoC.Instance.Resolve<ObvaVex.Commissioning.Mobile.NFC.BaseNFCManager>();
            var workspace = (MobileWorkspace)IoC.Instance.Resolve<ObvaVex.Commissioning.ViewModels.WorkspaceDesignerViewModel>();

            // The connection page's nfc way waits for the tag; the tag's header names the sample product
            IoC.Instance.Resolve<ObvaVex.Commissioning.Mobile.UI.ViewModels.ConnectionViewModel>().Connect.Execute(ObvaVex.Commissioning.Mobile.UI.ViewModels.ConnectionType.nfc);
            Assert.True(WaitFor(() => nfc.PendingRequest != null));
            var tag = Android.Nfc.Tag.FromImage(File.ReadAllBytes(Path.Combine(StandIns.SampleProduct, "Sample.ntag")));
            Assert.True(Android.Nfc.NfcAdapter.BringTag(tag));

            ObvaVex.Targeting.ValueUnion? Value(string name) => workspace.Workspace?.Parameters.FirstOrDefault(p => p.Name == name)?.ValueUnion;
            ObvaVex.Targeting.ValueUnion? Queued(string name) => workspace.Workspace.GetParameter(name).ReadWatchValue(out var value) ? value : null;
            for (int i = 0; i < 300 && Value("FanSpeed")?.INT != 50; i++)
                System.Threading.Thread.Sleep(100);
            Assert.Equal((short)50, Value("FanSpeed")?.INT);
            Assert.Equal(21.5f, Value("Setpoint")?.REAL);

            // Edits wait for the tag: Changes lists them with the values read, and its Cancel brings those back
            workspace.SetParameterValue(workspace.ActiveProfile.Parameters.First(p => p.Name == "Setpoint"), "23.5");
            Assert.True(WaitFor(() => Queued("Setpoint")?.REAL == 23.5f));
            workspace.SetParameterValue(workspace.ActiveProfile.Parameters.First(p => p.Name == "FanSpeed"), "66");
            Assert.True(WaitFor(() => Queued("FanSpeed")?.INT == 66));
            var changes = IoC.Instance.Resolve<ObvaVex.Commissioning.Mobile.UI.ViewModels.ChangesListViewModel>();
            Assert.Equal(new[] { ("21.5", "23.5"), ("50", "66") }, changes.Changes.Select(c => (c.OldValue, c.NewValue)));
            changes.Revert.Execute(null);
            Assert.Equal(21.5f, Value("Setpoint")?.REAL);
            Assert.Equal((short)50, Value("FanSpeed")?.INT);

            // One edit after the Cancel: Update writes only that one to the tag still in the field, which keeps the fan speed read
            workspace.SetParameterValue(workspace.ActiveProfile.Parameters.First(p => p.Name == "Setpoint"), "22");
            Assert.True(WaitFor(() => Queued("Setpoint")?.REAL == 22f));
            IoC.Instance.Resolve<ObvaVex.Commissioning.Mobile.UI.ViewModels.ChangesListViewModel>().WriteNfc.Execute(null);
            Assert.True(WaitFor(() => BitConverter.ToSingle(tag.Image, 0xDC) == 22f));
            Assert.Equal(50, BitConverter.ToInt16(tag.Image, 0xDA));
            workspace.Close(false).Wait();
        }

        [Fact]
        public void FirmwareUpdateServiceRunsTheBootloaderToItsEnd()
        {
            int tcpPort = StandIns.FreePort();
            new System.Threading.Thread(() => Controller.Program.Main(new[] { "--product", StandIns.SampleProduct, "--tcp", tcpPort.ToString(), "--rtu", StandIns.FreePort().ToString(), "--boot" }))
            { IsBackground = true }.Start();
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    new System.Net.Sockets.TcpClient("127.0.0.1", tcpPort).Dispose();
                    break;
                }
                catch (System.Net.Sockets.SocketException)
                {
                    System.Threading.Thread.Sleep(100);
                }
            }
            var channel = new CommChannelTcp { TcpConfig = new TcpCfg { HostName = "127.0.0.1", HostPort = tcpPort } };
            IoC.Reset();
            StandIns.TempPlatformService.Folder = dataFolder;
            IoC.Instance.Register<IPlatformService, StandIns.TempPlatformService>(true);
            var workspace = new MobileWorkspace { Channel = channel };
            Assert.True(workspace.LegacyManager.IsInBootMode || workspace.LegacyManager.GetReportSlaveID(1).Data.HWCode == Controller.ModbusSlave.BootHwCode);

            var firmware = new MemoryStream();
            using (var zip = new ZipArchive(firmware, ZipArchiveMode.Create, true))
            using (var entry = zip.CreateEntry("1.bin").Open())
                entry.Write(Enumerable.Range(0, 3000).Select(i => (byte)i).ToArray());
            string error = "not finished";
            var finished = new System.Threading.ManualResetEventSlim();

            new ObvaVex.Commissioning.Mobile.Droid.Services.FWUpdateService().ExecuteUpdateAsync(workspace, e => { error = e; finished.Set(); }, firmware.ToArray(), null);

            Assert.True(finished.Wait(60000), "the update did not end");
            Assert.Null(error);
            Assert.Equal(Controller.ModbusSlave.HwCode, workspace.LegacyManager.GetReportSlaveID(1).Data.HWCode);
        }
    }
}
