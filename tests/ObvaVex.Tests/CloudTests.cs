using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ObvaVex.Commissioning;
using ObvaVex.Commissioning.Mobile;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.Services;
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using ObvaVex.Commissioning.Mobile.Welsalia;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Components.Services;
using ObvaVex.Targeting;
using Xunit;

namespace ObvaVex.Tests
{
    /// <summary>
    /// The remote (cloud) way of the app against the Welsalia/Tera cloud stand-in (stubs/Cloud): the account page logs
    /// in through the base URL of settings.ini, the remote plants page lists the tenant's plant, device and model over
    /// HTTPS and opens the device's workspace, whose values are read and written as metrics.
    /// </summary>
    [Collection("IoC")]
    public class CloudTests : AppTest
    {
        private const string User = "technician";
        private const string Password = "cloud-secret";

        private static readonly Lazy<(int Port, string Tenant)> cloud = new Lazy<(int, string)>(StartCloud);

        private readonly Dialog dialog;

        [DllImport("libc", SetLastError = true)]
        private static extern int setenv(string name, string value, int overwrite);

        /// <summary>
        /// Starts the stand-in once for the test run. The app's HTTPS calls trust its certificate as the phone would
        /// trust the cloud's: through the trust store, which .NET on Linux reads from SSL_CERT_FILE (the native
        /// environment) at the first certificate check of the process.
        /// </summary>
        private static (int, string) StartCloud()
        {
            int port = StandIns.FreePort();
            int tlsPort = StandIns.FreePort();
            string certificate = Path.Combine(Path.GetTempPath(), "obvavex-cloud-" + Guid.NewGuid().ToString("N"), "cloud.pem");
            Assert.Equal(0, setenv("SSL_CERT_FILE", certificate, 1));
            new Thread(() => Cloud.Program.Main(new[] { "--product", StandIns.SampleProduct, "--port", port.ToString(), "--tls", tlsPort.ToString(), "--cert", certificate, "--user", User + ":" + Password }))
            { IsBackground = true }.Start();
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", tlsPort).Dispose();
                    if (File.Exists(certificate))
                        break;
                }
                catch (SocketException)
                {
                }
                Thread.Sleep(100);
            }
            return (port, $"127.0.0.1:{tlsPort}");
        }

        /// <summary>
        /// The user's answers: a list offers its first entry, as when tapping the only plant or device
        /// </summary>
        public class Dialog : DefaultDialogService
        {
            public readonly List<string> Messages = new List<string>();
            public readonly List<IList<string>> Lists = new List<IList<string>>();

            public Dialog(IDispatcherService dispatcherService, ILoadingService loadingService) : base(dispatcherService, loadingService) { }

            public override DialogResult ShowMessage(DialogMessageSettings settings)
            {
                lock (Messages) Messages.Add(settings.Message);
                return DialogResult.OK;
            }

            public override void ShowMessageAsync(DialogMessageSettings settings, int timeoutMilliseconds = 2000)
            {
                lock (Messages) Messages.Add(settings.Message);
            }

            public override string[] SelectInput(DialogInputSettings settings)
            {
                Lists.Add(settings.Values);
                return settings.Values?.Take(1).ToArray();
            }

            public bool Said(string message)
            {
                lock (Messages) return Messages.Contains(message);
            }
        }

        public CloudTests()
        {
            _ = cloud.Value;
            IoC.Instance.Register<IDialogService, Dialog>(true);
            IoC.Instance.Register<WorkspaceDesignerViewModel, MobileWorkspace>(true);
            dialog = (Dialog)IoC.Instance.Resolve<IDialogService>();
            // As the brand's MainActivity sets it
            ApplicationConstants.ContentManagerDefaultAutoFill = string.Empty;

            // The app's settings point the cloud's base URL at the stand-in
            Directory.CreateDirectory(appFolder);
            File.WriteAllText(Path.Combine(appFolder, "settings.ini"), $"[WELSALIA]\nBaseURL=http://127.0.0.1:{cloud.Value.Port}/api\n");
        }

        public override void Dispose()
        {
            base.Dispose();
            RemotePlantsViewModel.PlantName = null;
            RemotePlantsViewModel.RemoteDeviceName = null;
        }

        private static string Tenant => cloud.Value.Tenant;

        private IRegistryService Registry => IoC.Instance.Resolve<IRegistryService>();

        private string ContentToken => Registry.TryGetValue("ContentToken", out string token, null) ? token : null;

        private MobileWorkspace Workspace()
        {
            workspace = (MobileWorkspace)IoC.Instance.Resolve<WorkspaceDesignerViewModel>();
            return workspace;
        }

        private static double Value(MobileWorkspace workspace, string name) =>
            workspace.Workspace.Parameters.First(p => p.Name == name).ValueUnion?.LREAL ?? double.NaN;

        [Fact]
        public void RemotePlantsPageListsTheCloudAndOpensTheDevice()
        {
            // The account page: a wrong password is refused, the right one gives a token
            var account = new WelsaliaViewModel { Tenant = Tenant, UserName = User, Password = "wrong" };
            account.Login.Execute(null);
            Assert.True(WaitFor(() => dialog.Said(ApplicaStrings.LoginFail)), "the wrong password was not refused");
            Assert.Null(ContentToken);
            account.Password = Password;
            account.Login.Execute(null);
            Assert.True(WaitFor(() => dialog.Said(ApplicaStrings.LoginSucceeded)), "the login failed");
            Assert.True(MobileWorkspace.GetJwtExpirationDate(ContentToken) > DateTime.UtcNow);

            // The connection page's remote way, the first time: one plant with one device, the page selects both, reads
            // the main model and the metrics with the login kept by the account page, and connects
            var workspace = Workspace();
            var loaded = new ManualResetEventSlim();
            workspace.LoadCompleted += (sender, e) => loaded.Set();
            var remote = new ChangeDeviceViewModel().RemotePlantsViewModel;

            Assert.True(WaitFor(() => remote.Options.Count == 2));
            Assert.Equal(new[] { "Plant-1", "Device-1" }, remote.Options.Select(o => o.Value));
            Assert.True(loaded.Wait(30000), "the workspace was not loaded: " + string.Join(" | ", dialog.Messages));
            Assert.True(WaitFor(() => workspace.FirstMonitoringCompleted), "the metrics were not read");
            Assert.Equal("Plant-1", workspace.MenuTitle);
            Assert.Equal("Device-1", workspace.WelsaliaDeviceName);
            // The main model names the product and version whose package the workspace opened
            Assert.Equal("1.0.0", workspace.ProjectVersion);
            Assert.Equal(new Guid("9e4b2a71-3c5d-4f6e-8a9b-0c1d2e3f4a51"), workspace.CurrentCommissioningInfo.Info.Guid);
            Assert.Equal(13, workspace.Workspace.Parameters.Count());
            Assert.Equal(32.5, Value(workspace, "Temperature"), 3);
            // Each type of metric: REAL above, INT, BOOL, STRING
            Assert.Equal(50L, workspace.Workspace.Parameters.First(p => p.Name == "FanSpeed").ValueUnion?.LINT);
            Assert.True(workspace.Workspace.Parameters.First(p => p.Name == "UnitOn").ValueUnion?.BOOL);
            Assert.Equal("UTC", workspace.Workspace.Parameters.First(p => p.Name == "Clock_Zone").ValueUnion?.STRING);
            Assert.True(File.Exists(Path.Combine(workspace.GetCurrentUIFolderPath(), "index.htm")));

            // Tapping the options offers the plants and the devices of the cloud
            remote.Options.First(o => o.Key == "plant").OnClick(remote.Options.First(o => o.Key == "plant"));
            remote.Options.First(o => o.Key == "device").OnClick(remote.Options.First(o => o.Key == "device"));
            Assert.Equal(new[] { new[] { "Plant-1" }, new[] { "Device-1" } }, dialog.Lists.Select(l => l.ToArray()));
        }

        [Fact]
        public void WelsaliaWorkspaceWritesAValueToTheCloud()
        {
            string token = MobileWorkspace.WelsaliaLogin(Registry, Tenant, User, Password);
            Assert.False(string.IsNullOrEmpty(token));
            Assert.Null(MobileWorkspace.WelsaliaLogin(null, Tenant, User, Password + "x"));

            var workspace = Workspace();
            var loaded = new ManualResetEventSlim();
            workspace.LoadCompleted += (sender, e) => loaded.Set();
            // The device's parameters from its metrics, of the kinds the Welsalia watches read
            ParameterInfo[] parameters;
            using (var response = WelsaliaAPI.GetMetrics(token, Tenant, "Plant-1", "Device-1").Result)
            {
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                var kinds = new Dictionary<DType, DataKind> { { DType.BOOL, DataKind.BOOL }, { DType.INT, DataKind.LINT }, { DType.REAL, DataKind.LREAL }, { DType.STRING, DataKind.STRING } };
                parameters = JsonConvert.DeserializeObject<CustomResponse<Metric>>(response.Content.ReadAsStringAsync().Result).Resources
                    .Select(m => new ParameterInfo { Name = m.ID.Substring(1), DataKind = kinds[m.Type], ReadOnly = m.ReadOnly, Min = m.Min?.ToString(), Max = m.Max?.ToString() })
                    .ToArray();
            }
            workspace.LoadWorkspaceWelsalia("5a3c1f0e-7d2b-4c8e-9f10-2b6d4e8a1c01", "9e4b2a71-3c5d-4f6e-8a9b-0c1d2e3f4a51", "1.0.0", "SAMPLE01",
                parameters, null, token, Tenant, User, Password, "Plant-1", "Device-1");
            Assert.True(loaded.Wait(30000), "the workspace was not loaded: " + string.Join(" | ", dialog.Messages));
            Assert.True(WaitFor(() => workspace.FirstMonitoringCompleted), "the metrics were not read");
            Assert.Equal(32.5, Value(workspace, "Temperature"), 3);

            double written = Value(workspace, "Setpoint") == 24.5 ? 25.5 : 24.5;
            workspace.SetParameterValue(workspace.ActiveProfile.Parameters.First(p => p.Name == "Setpoint"), written.ToString(CultureInfo.CurrentCulture));

            // The cloud keeps the value, and the workspace reads it back
            double Stored()
            {
                using (var response = WelsaliaAPI.GetMetric(token, Tenant, "Plant-1", "Device-1", "@Setpoint").Result)
                    return response.StatusCode == HttpStatusCode.OK ? (double)JObject.Parse(response.Content.ReadAsStringAsync().Result)["value"] : double.NaN;
            }
            Assert.True(WaitFor(() => Stored() == written), "the value was not written to the cloud");
            Assert.True(WaitFor(() => Value(workspace, "Setpoint") == written));
        }
    }
}
