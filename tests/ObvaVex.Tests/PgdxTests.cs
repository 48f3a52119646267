using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json.Linq;
using ObvaVex.Commissioning;
using ObvaVex.Commissioning.Mobile.Pgdx;
using ObvaVex.Commissioning.Mobile.Services;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Components.Services;
using ObvaVex.Targeting;
using Xunit;

namespace ObvaVex.Tests
{
    /// <summary>
    /// The pGDx way of the mobile workspace against the display stand-in (stubs/Pgdx) and the content-manager stand-in:
    /// the workspace is loaded from the display's group metadata with the sample product's package, its values are
    /// polled and a value set by the user is written to the display.
    /// </summary>
    [Collection("IoC")]
    public class PgdxTests : IDisposable
    {
        private const string OemID = "5a3c1f0e-7d2b-4c8e-9f10-2b6d4e8a1c01";
        private const string ProjectGUID = "9e4b2a71-3c5d-4f6e-8a9b-0c1d2e3f4a51";
        private const string Version = "1.0.0";
        private const string MachineCode = "SAMPLE01";

        private readonly string appFolder = Path.Combine(Path.GetTempPath(), "obvavex-pgdx-" + Guid.NewGuid().ToString("N"));
        private readonly int port = StandIns.FreePort();
        private readonly string ip;
        private readonly CultureInfo uiCulture = CultureInfo.DefaultThreadCurrentUICulture;
        private MobileWorkspace workspace;

        public PgdxTests()
        {
            ip = $"127.0.0.1:{port}";
            _ = StandIns.ContentManagerUploads;
            new Thread(() => Pgdx.Program.Main(new[] { "--product", StandIns.SampleProduct, "--port", port.ToString() }))
            { IsBackground = true }.Start();
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", port).Dispose();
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
            CommissioningConstants.ApplicationDataDir = appFolder;
            IoC.Instance.Register<IPlatformService, StandIns.TempPlatformService>(true);
            IoC.Instance.Register<IRegistryService, StandIns.MemoryRegistry>(true);
            // No loading view without the app's views
            IoC.Instance.Resolve<ILoadingService>().Suspend();
        }

        public void Dispose()
        {
            workspace?.Close(false).Wait();
            CommissioningConstants.ApplicationDataDir = null;
            CultureInfo.DefaultThreadCurrentUICulture = uiCulture;
            IoC.Reset();
            if (Directory.Exists(appFolder))
                Directory.Delete(appFolder, true);
        }

        private static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(50);
            return condition();
        }

        /// <summary>
        /// The IDALToken cookie the login answer sets
        /// </summary>
        private static string Token(HttpResponseMessage login)
        {
            Assert.Equal(200, (int)login.StatusCode);
            return login.Headers.GetValues("Set-Cookie")
                .SelectMany(cookie => cookie.Split(';'))
                .Select(part => part.Trim())
                .Where(part => part.StartsWith("IDALToken="))
                .Select(part => part.Substring("IDALToken=".Length))
                .Single();
        }

        /// <summary>
        /// The tags of the display's group, read as PgdxManager reads them
        /// </summary>
        private PgdxManager.Tg[] Tags(string token)
        {
            using (var response = PgdxApi.GetParametersValue(ip, token).Result)
            {
                Assert.Equal(200, (int)response.StatusCode);
                var answer = Newtonsoft.Json.JsonConvert.DeserializeObject<PgdxManager.GetParametersValueResponse>(response.Content.ReadAsStringAsync().Result);
                return answer.gs.First().tgs;
            }
        }

        [Fact]
        public void WorkspaceIsLoadedFromTheDisplayPolledAndWritten()
        {
            string token = Token(PgdxApi.GetToken(ip, null, null).Result);

            // The parameters and their texts from the group's metadata (name, type, access mode, comment)
            JArray metadata;
            using (var response = PgdxApi.GetParametersMetadata(ip, token).Result)
            {
                Assert.Equal(200, (int)response.StatusCode);
                metadata = (JArray)JObject.Parse(response.Content.ReadAsStringAsync().Result)["gs"][0]["tgs"];
            }
            var parametersInfo = metadata.Select(tag => new ParameterInfo
            {
                Name = (string)tag["name"],
                DataKindCode = (int)tag["type"],
                ReadOnly = (string)tag["accessMode"] == "R",
            }).ToArray();
            var metricsLanguages = new[]
            {
                new LanguageData { Name = "default", Values = metadata.Select(tag => new LanguageValue((string)tag["name"], (string)tag["comment"])).ToArray() }
            };
            Assert.Contains(parametersInfo, p => p.Name == "Setpoint" && p.DataKind == DataKind.REAL && !p.ReadOnly);

            // As the app registers it
            IoC.Instance.Register<WorkspaceDesignerViewModel, MobileWorkspace>(true);
            workspace = (MobileWorkspace)IoC.Instance.Resolve<WorkspaceDesignerViewModel>();
            var loaded = new ManualResetEventSlim();
            workspace.LoadCompleted += (sender, e) => loaded.Set();

            workspace.LoadWorkspacePgdx(OemID, ProjectGUID, Version, MachineCode, parametersInfo, metricsLanguages, token, ip);

            Assert.True(loaded.Wait(30000), "the workspace was not loaded");
            Assert.True(WaitFor(() => workspace.FirstMonitoringCompleted), "the parameters were not read");
            Assert.Equal(parametersInfo.Length, workspace.Workspace.Parameters.Count());

            // A value polled is the display's
            var setpoint = workspace.Workspace.Parameters.First(p => p.Name == "Setpoint");
            float displayed = Convert.ToSingle(Tags(token).First(t => t.name == "Setpoint").value, CultureInfo.InvariantCulture);
            Assert.True(WaitFor(() => setpoint.Watch.Values.LastOrDefault()?.Value?.REAL == displayed), "the value polled is not the display's");
            Assert.Equal(21.5f, displayed);

            // A value the user sets reaches the display
            workspace.SetParameterValue(workspace.ActiveProfile.Parameters.First(p => p.Name == "FanSpeed"), "60");
            Assert.True(WaitFor(() => Convert.ToInt32(Tags(token).First(t => t.name == "FanSpeed").value, CultureInfo.InvariantCulture) == 60), "the value was not written");
        }
    }
}
