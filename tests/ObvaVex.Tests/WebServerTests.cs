using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Commissioning.WebServices;
using ObvaVex.InternalErrors;
using ObvaVex.Targeting;
using Xunit;

namespace ObvaVex.Tests
{
    /// <summary>
    /// The in-app server answering PriberoCGI, atvise webMI and static file requests over the
    /// workspace held by the <see cref="WorkspaceDesignerViewModel"/> singleton.
    /// </summary>
    [Collection("IoC")]
    public class WebServerTests : IDisposable
    {
        /// <summary>Designer that opens a workspace the way the commissioning core does once the device has answered.</summary>
        public class Designer : WorkspaceDesignerViewModel
        {
            public void Open(WorkspaceData data, string profile, string appFolder)
            {
                foreach (var paths in new[] { Paths, PersonalPaths })
                {
                    paths.AppFolder = appFolder;
                    paths.SetProductPath(Guid.Empty, Guid.Empty, "1.0", null);
                }
                Assert.Equal(Errs.Ok, LoadWorkspace(data));
                // The values the device would report once monitored
                foreach (var parameter in data.Parameters)
                    Workspace.GetParameter(parameter.Name).Value = parameter.Value;
                ActiveProfile = Workspace.GetProfile(profile);
                InitializeAlarms();
            }
        }

        private readonly string appFolder = Path.Combine(Path.GetTempPath(), "obvavex-app-" + Guid.NewGuid().ToString("N"));
        private readonly Designer designer;
        private readonly LocalServersManager server = new LocalServersManager();
        private readonly HttpClient client;

        private readonly CultureInfo uiCulture = CultureInfo.DefaultThreadCurrentUICulture;

        public WebServerTests()
        {
            // The app sets the UI culture at start-up; the designer and the webMI read use it
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.GetCultureInfo("en-US");
            IoC.Reset();
            IoC.Instance.Register<WorkspaceDesignerViewModel, Designer>(true);
            designer = (Designer)IoC.Instance.Resolve<WorkspaceDesignerViewModel>();

            designer.Open(new WorkspaceData
            {
                Name = "Plant",
                Parameters = new[]
                {
                    new ParameterData("Setpoint") { DataKind = DataKind.REAL, Min = "0", Max = "100", Value = "20" },
                    new ParameterData("Mode") { DataKind = DataKind.INT, Value = "3" },
                    new ParameterData("Reset") { DataKind = DataKind.BOOL, Value = "FALSE", Attributes = new[] { ParameterAttributes.AlarmResetVar } },
                    // Two alarm log entries: "A1" active (status 0, older), "A2" no longer active (status 1, newer)
                    new ParameterData("A1Code") { DataKind = DataKind.INT, Value = "11", Attributes = new[] { ParameterAttributes.IsLogAlarmID } },
                    new ParameterData("A1Time") { DataKind = DataKind.DT, Value = "2024-05-01-10:00:00", Attributes = new[] { ParameterAttributes.IsLogAlarmTimeStamp } },
                    new ParameterData("A1Status") { DataKind = DataKind.INT, Value = "0", Attributes = new[] { ParameterAttributes.IsLogAlarmStatus } },
                    new ParameterData("A2Code") { DataKind = DataKind.INT, Value = "22", Attributes = new[] { ParameterAttributes.IsLogAlarmID } },
                    new ParameterData("A2Time") { DataKind = DataKind.DT, Value = "2024-05-02-10:00:00", Attributes = new[] { ParameterAttributes.IsLogAlarmTimeStamp } },
                    new ParameterData("A2Status") { DataKind = DataKind.INT, Value = "1", Attributes = new[] { ParameterAttributes.IsLogAlarmStatus } },
                },
                Profiles = new[]
                {
                    new ProfileData("Installer")
                    {
                        Parameters = new[] { "Setpoint", "Mode", "Reset", "A1Code", "A1Time", "A1Status", "A2Code", "A2Time", "A2Status" }
                            .Select(n => new ParameterData(n) { ReadOnly = n == "Mode" }).ToArray()
                    }
                },
                Alarms = new[] { new AlarmData("A1"), new AlarmData("A2") },
            }, "Installer", appFolder);

            server.StartListen();
            client = new HttpClient { BaseAddress = LocalServersManager.GetBaseUri(), Timeout = TimeSpan.FromSeconds(10) };
        }

        public void Dispose()
        {
            client.Dispose();
            server.StopListen();
            LocalServersManager.FilesRootPath = null;
            CultureInfo.DefaultThreadCurrentUICulture = uiCulture;
            if (Directory.Exists(appFolder))
                Directory.Delete(appFolder, true);
        }

        private string Get(string path)
        {
            var response = client.GetAsync(path).Result;
            Assert.True(response.IsSuccessStatusCode);
            return response.Content.ReadAsStringAsync().Result;
        }

        private string Post(string path, string body)
        {
            var content = new StringContent(body, Encoding.UTF8, "application/x-www-form-urlencoded");
            var response = client.PostAsync(path, content).Result;
            Assert.True(response.IsSuccessStatusCode);
            return response.Content.ReadAsStringAsync().Result;
        }

        private static string[][] Rows(string csv) =>
            csv.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries).Select(l => l.Split(',')).ToArray();

        private static int Id(string name) => name.GetHashCode();

        [Fact]
        public void GetVarListsTheProfileParametersOrTheAskedOnes()
        {
            var rows = Rows(Get("getvar.csv"));
            Assert.Equal(new[] { "name", "id", "desc", "type", "access", "val" }, rows[0]);
            Assert.Equal(10, rows.Length);
            var setpoint = rows.Single(r => r[0] == "Setpoint");
            Assert.Equal(Id("Setpoint").ToString(), setpoint[1]);
            Assert.Equal("RW", setpoint[4]);
            Assert.Equal("20", setpoint[5].Split('.')[0]);
            var mode = rows.Single(r => r[0] == "Mode");
            Assert.Equal(new[] { "R", "3" }, mode.Skip(4));

            // By name and by id; unknown names are left out
            rows = Rows(Get($"cgi/getvar.csv?name=Mode&id={Id("Setpoint")}&name=Ghost"));
            Assert.Equal(new[] { "Mode", "Setpoint" }, rows.Skip(1).Select(r => r[0]));
        }

        [Fact]
        public void SetVarWritesByNameOrIdAndRefusesReadOnly()
        {
            var rows = Rows(Post("setvar.csv", $"{Id("Setpoint")}=42&Mode=7"));
            Assert.Equal("status", rows[0].Last());
            Assert.Equal("OK", rows.Single(r => r[0] == "Setpoint").Last());
            Assert.Equal("ReadOnly", rows.Single(r => r[0] == "Mode").Last());
            Assert.Equal("42", designer.ActiveProfile.GetParameter("Setpoint").Value.Split('.')[0]);
            Assert.Equal("3", designer.ActiveProfile.GetParameter("Mode").Value);

            // A value out of the limits is rolled back and reported as an error
            Assert.Equal("Error", Rows(Get("setvar.csv?Setpoint=500"))[1].Last());
            Assert.Equal("42", designer.ActiveProfile.GetParameter("Setpoint").Value.Split('.')[0]);
        }

        [Fact]
        public void AlarmsCgiGivesActiveAndHistoryAndResets()
        {
            var active = Rows(Get("alarms.cgi?action=getActive"));
            Assert.Equal(new[] { "id", "name", "timestamp" }, active[0]);
            Assert.Equal(new[] { "11", "A1Code" }, Assert.Single(active.Skip(1)).Take(2));

            var history = Rows(Get("alarms.cgi?action=getHistory"));
            Assert.Equal(new[] { "TIME", "ID", "NAME", "EVENT", "VAR1", "VAR2" }, history[0]);
            Assert.Equal(new[] { "22", "11" }, history.Skip(1).Select(r => r[1]));    // newest first
            Assert.Equal(new[] { "NotAcknowledged", "Active" }, history.Skip(1).Select(r => r[3]));

            Assert.Equal("", Get("alarms.cgi?action=resetAlarm"));
            Assert.Equal(new ValueUnion(true).ToText(DataKind.BOOL), designer.ActiveProfile.GetParameter("Reset").Value);
        }

        [Fact]
        public void WebMiReadsAndWritesParameters()
        {
            var read = JObject.Parse(Post("webMI/?read", "address[]=AGENT.OBJECTS/Setpoint&address[]=Ghost"));
            Assert.Equal(0, (int)read["error"]);
            var results = (JArray)read["result"];
            Assert.Equal("20", ((string)results[0]["value"]).Split('.')[0]);
            Assert.Equal(0, (int)results[1]["value"]);

            var write = JObject.Parse(Post("webMI/?write", "address[]=Setpoint&value[]=55"));
            Assert.Equal(0, (int)write["result"][0]["error"]);
            // The designer sets the value in the background
            for (int i = 0; i < 100 && !designer.ActiveProfile.GetParameter("Setpoint").Value.StartsWith("55"); i++)
                Thread.Sleep(20);
            read = JObject.Parse(Post("webMI/?read", "address[]=Setpoint"));
            Assert.Equal("55", ((string)read["result"][0]["value"]).Split('.')[0]);
        }

        [Fact]
        public void ParamInfoAnswersKnownAndUnknownNames()
        {
            var known = JObject.Parse(Post("webMI/?paraminfo", "paramName=Mode&paramInfo=isReadOnly"));
            Assert.Equal("found", (string)known["result"]);
            Assert.Equal("True", (string)known["value"]);

            var unknown = JObject.Parse(Post("webMI/?paraminfo", "paramName=Ghost&paramInfo=value"));
            Assert.Equal("notFoundInfo", (string)unknown["result"]);
            Assert.Null((string)unknown["value"]);
        }

        [Fact]
        public void StaticFilesAreServedAndGzipOnesMarked()
        {
            string dir = Path.Combine(Path.GetTempPath(), "obvavex-ui-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                File.WriteAllText(Path.Combine(dir, "index.htm"), "<html>UI</html>");
                byte[] gzip = { 0x1F, 0x8B, 0x08, 0x00, 0x01, 0x02 };
                File.WriteAllBytes(Path.Combine(dir, "app.js"), gzip);
                LocalServersManager.FilesRootPath = dir;

                var page = client.GetAsync("index.htm").Result;
                Assert.Equal("<html>UI</html>", page.Content.ReadAsStringAsync().Result);
                Assert.Equal("text/html", page.Content.Headers.ContentType.MediaType);
                Assert.Empty(page.Content.Headers.ContentEncoding);

                var request = new HttpRequestMessage(HttpMethod.Get, "app.js");
                request.Headers.AcceptEncoding.ParseAdd("gzip");
                var script = client.SendAsync(request).Result;
                Assert.Equal(new[] { "gzip" }, script.Content.Headers.ContentEncoding);
                Assert.Equal(gzip, script.Content.ReadAsByteArrayAsync().Result);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
