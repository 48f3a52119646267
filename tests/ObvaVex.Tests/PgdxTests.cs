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
    public class PgdxTests : AppTest
    {

        private readonly int port = StandIns.FreePort();
        private readonly string ip;

        public PgdxTests()
        {
            ip = $"127.0.0.1:{port}";
            Start(Pgdx.Program.Main, port, "--product", StandIns.SampleProduct, "--port", port.ToString());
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
