using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using CsvHelper;
using ObvaVex.Commissioning;
using ObvaVex.Commissioning.Mobile.Services;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Components.Services;
using ObvaVex.Utils;
using Xunit;

namespace ObvaVex.Tests
{
    /// <summary>
    /// The cpCO web server way of the mobile workspace against the web server stand-in (stubs/CpcoWeb) and the
    /// content-manager stand-in: the workspace is loaded with the variables the server's getvar.csv names and the
    /// TXT records it announces, its values are polled and a value set by the user is written to the server.
    /// </summary>
    [Collection("IoC")]
    public class CpcoWebTests : AppTest
    {

        private static readonly HttpClient client = new HttpClient();
        private readonly int port = StandIns.FreePort();
        private readonly string ip;

        public CpcoWebTests()
        {
            ip = $"127.0.0.1:{port}";
            Start(CpcoWeb.Program.Main, port, "--product", StandIns.SampleProduct, "--port", port.ToString());
        }

        /// <summary>
        /// The name and val columns of the server's getvar.csv (asked with no variable, it answers them all)
        /// </summary>
        private string[][] ServerVariables()
        {
            string csvText = client.GetStringAsync($"http://{ip}/getvar.csv").Result;
            using (var csv = new CsvReader(new StringReader(csvText), CsvUtils.GetDefaultConfiguration()))
            {
                Assert.True(csv.Read() && csv.ReadHeader());
                var rows = new System.Collections.Generic.List<string[]>();
                while (csv.Read())
                    rows.Add(new[] { csv.GetField("name"), csv.GetField("val") });
                return rows.ToArray();
            }
        }

        [Fact]
        public void WorkspaceIsLoadedFromTheWebServerPolledAndWritten()
        {
            // What the connection page reads: the variable names from getvar.csv, the identity from the mDNS TXT records
            string[] parametersNames = ServerVariables().Select(row => row[0]).ToArray();
            Assert.Contains("Setpoint", parametersNames);
            var serviceTxt = new[]
            {
                "OemId=" + OemID, "ProjectGuid=" + ProjectGUID, "Version=" + Version, "MachineCode=" + MachineCode,
                "OV_OemId=" + OemID, "OV_MachineCode=" + MachineCode,
            };

            // As the app registers it
            IoC.Instance.Register<WorkspaceDesignerViewModel, MobileWorkspace>(true);
            workspace = (MobileWorkspace)IoC.Instance.Resolve<WorkspaceDesignerViewModel>();
            var loaded = new ManualResetEventSlim();
            workspace.LoadCompleted += (sender, e) => loaded.Set();

            workspace.LoadWorkspaceCpcoWeb(OemID, ProjectGUID, Version, MachineCode, parametersNames, ip, serviceTxt);

            Assert.True(loaded.Wait(30000), "the workspace was not loaded");
            Assert.True(WaitFor(() => workspace.FirstMonitoringCompleted), "the parameters were not read");
            // The server's variables that the product's ISAI xml describes (Clock_Zone, a text with no Modbus point there, is left out)
            Assert.All(workspace.Workspace.Parameters, p => Assert.Contains(p.Name, parametersNames));
            Assert.Equal(parametersNames.Length - 1, workspace.Workspace.Parameters.Count());
            Assert.Equal(MachineCode, workspace.TargetOemInfo.OV_MachineCode);
            Assert.Equal(new Guid(OemID), workspace.TargetOemInfo.OV_OemID);

            // A value polled is the server's
            var setpoint = workspace.Workspace.Parameters.First(p => p.Name == "Setpoint");
            Assert.True(WaitFor(() => Math.Abs((setpoint.ValueUnion?.REAL ?? float.NaN) - 21.5f) < 0.001), "the setpoint was not polled");

            // A value the user sets reaches the server and is read back from it
            workspace.SetParameterValue(workspace.ActiveProfile.Parameters.First(p => p.Name == "Setpoint"), "23.5");
            Assert.True(WaitFor(() => ServerVariables().First(row => row[0] == "Setpoint")[1] == "23.5"), "the value was not written");
            Assert.True(WaitFor(() => Math.Abs((setpoint.ValueUnion?.REAL ?? float.NaN) - 23.5f) < 0.001), "the value written was not read back");
        }
    }
}
