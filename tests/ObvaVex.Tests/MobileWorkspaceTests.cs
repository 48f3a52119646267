using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using ObvaVex.Commissioning;
using ObvaVex.Commissioning.Mobile.Services;
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Commissioning.Mobile.ViewModels.DataModel;
using ObvaVex.Commissioning.Mobile.Legacy;
using ObvaVex.Commissioning.Mobile.Modbus;
using ObvaVex.Communication;
using ObvaVex.Modbus.Device;
using ObvaVex.Components.Services;
using ObvaVex.Commissioning.Resources;
using Xunit;

namespace ObvaVex.Tests
{
    /// <summary>
    /// The mobile workspace jobs against the controller stand-in (stubs/Controller) and the content-manager stand-in:
    /// the workspace of the device is loaded over Modbus TCP with the product package, then monitored.
    /// </summary>
    [Collection("IoC")]
    public class MobileWorkspaceTests : AppTest
    {
        private readonly int tcpPort = StandIns.FreePort();

        public MobileWorkspaceTests()
        {
            Start(Controller.Program.Main, tcpPort, "--product", StandIns.SampleProduct, "--tcp", tcpPort.ToString(), "--rtu", StandIns.FreePort().ToString());
        }

        /// <summary>
        /// Connects as the wifi way of the connection page does and waits for the workspace to load
        /// </summary>
        private MobileWorkspace LoadOverTcp()
        {
            // As the app registers it
            IoC.Instance.Register<WorkspaceDesignerViewModel, MobileWorkspace>(true);
            workspace = (MobileWorkspace)IoC.Instance.Resolve<WorkspaceDesignerViewModel>();
            var loaded = new ManualResetEventSlim();
            workspace.LoadCompleted += (sender, e) => loaded.Set();
            var channel = new CommChannelTcp { TcpConfig = new TcpCfg { HostName = "127.0.0.1", HostPort = tcpPort } };
            Assert.Equal(Err.NoError, channel.Connect());

            workspace.LoadWorkspaceModbus(channel, false, false, false, null);

            Assert.True(loaded.Wait(30000), "the workspace was not loaded");
            Assert.True(WaitFor(() => workspace.FirstMonitoringCompleted), "the parameters were not read");
            return workspace;
        }

        private double Value(string name) => workspace.Workspace.Parameters.First(p => p.Name == name).ValueUnion?.REAL ?? double.NaN;

        [Fact]
        public void WorkspaceIsLoadedFromTheDeviceAndMonitored()
        {
            var workspace = LoadOverTcp();

            Assert.Equal(13, workspace.Workspace.Parameters.Count());
            Assert.Equal("Service", workspace.ActiveProfile.Name);
            Assert.Equal(21.5, Value("Setpoint"), 3);
            // A value the user sets reaches the device
            workspace.SetParameterValue(workspace.ActiveProfile.Parameters.First(p => p.Name == "FanSpeed"), "60");
            var channel = new CommChannelTcp { TcpConfig = new TcpCfg { HostName = "127.0.0.1", HostPort = tcpPort } };
            Assert.Equal(Err.NoError, channel.Connect());
            using (var master = ModbusIpMaster.CreateIp(new ModbusChannelAdapter(channel)))
                Assert.True(WaitFor(() => master.ReadHoldingRegisters(LegacyManager.DEFAULT_MODBUS_SLAVE_ADDRESS, 1, 1)[0] == 60), "the value was not written");
            // The phone's categories of the package: the manual and the mobile web UI
            Assert.True(File.Exists(Path.Combine(workspace.Paths.DocumentsFolder, "UserManual", "index.htm")));
            Assert.True(File.Exists(Path.Combine(workspace.GetCurrentUIFolderPath(), "index.htm")));
        }

        [Fact]
        public void ConfigurationIsSavedListedAndApplied()
        {
            var workspace = LoadOverTcp();
            workspace.SaveCloudConfigurationRequest("Mine");
            Assert.True(WaitFor(() => File.Exists(Path.Combine(workspace.PersonalPaths.ConfigurationsFolder, "Mine.stconfiguration"))));

            var list = IoC.Instance.Resolve<ConfigurationsListViewModel>();
            list.Initialize();
            Assert.Equal(new[] { "Comfort", "Mine" }, list.Configurations.Select(c => c.Name).OrderBy(n => n));
            // A saved configuration holds the values of the stored parameters
            Assert.Contains(list.Configurations.First(c => c.Name == "Mine").Configuration.Parameters, p => p.Name == "Setpoint" && p.Value == "21.5");

            list.Apply.Execute(list.Configurations.First(c => c.Name == "Comfort"));
            Assert.True(WaitFor(() => Math.Abs(Value("Setpoint") - 22.5) < 0.01), "the configuration was not written to the device");
        }

        [Fact]
        public void DisconnectAfterSavingAsksOnceAndEnds()
        {
            IoC.Instance.Register<IDialogService, CloudTests.Dialog>(true);
            var dialog = (CloudTests.Dialog)IoC.Instance.Resolve<IDialogService>();
            var workspace = LoadOverTcp();
            workspace.SaveCloudConfigurationRequest("Mine");
            Assert.True(WaitFor(() => workspace.Workspace.IsModified));

            // The channel's Disconnected, raised inside the close, starts no second close
            Assert.True(workspace.Close(false).Wait(10000), "the close did not end");
            Thread.Sleep(500);
            Assert.Null(workspace.Channel);
            Assert.Single(dialog.Messages, CommissioningStrings.SaveWorkspaceText);
        }

        [Fact]
        public void DeviceLogsAreDownloadedStoredAndExported()
        {
            var workspace = LoadOverTcp();

            workspace.RetrieveLogsFromDevice(new LoadingOperation(null, null, 1000, -1), true);

            var logs = workspace.RetrieveStoredLogsForDeviceAsync(workspace.DeviceInfo.SerialNumber).Result;
            Assert.NotEmpty(logs);
            Assert.All(logs, log => Assert.Equal("Trend", log.LogName));
            // A second download keeps only the samples not yet kept
            workspace.RetrieveLogsFromDevice(new LoadingOperation(null, null, 1000, -1), true);
            logs = workspace.RetrieveStoredLogsForDeviceAsync(workspace.DeviceInfo.SerialNumber).Result;
            Assert.Equal(logs.Count, logs.Select(log => (log.VarName, log.Date)).Distinct().Count());
            // The Unit data page shows them by the product's preset, in the units' symbols
            var page = IoC.Instance.Resolve<LogManagementViewModel>();
            page.Initialize();
            Assert.True(WaitFor(() => page.Series?.Count == 2), "the preset's series are not shown");
            Assert.All(page.Series, serie => Assert.Equal("°C", serie.Uom));
            workspace.ExportAlarmLogs(ExportType.SaveLocally, null);
            Assert.Single(Directory.GetFiles(Path.Combine(appFolder, "Log Exports"), "*Trend*.xlsx"));
        }

        [Fact]
        public void AlarmsAreListedAndExportedToCsv()
        {
            var workspace = LoadOverTcp();
            var alarms = IoC.Instance.Resolve<AlarmListViewModel>();

            alarms.CmdActivePage.Execute(null);
            Assert.True(WaitFor(() => alarms.ActiveAlarmItemList?.Count > 0), "no active alarm");
            var active = Assert.Single(alarms.ActiveAlarmItemList);
            Assert.Equal("HighTemp_Status", active.AlarmName);
            alarms.CmdHistoryPage.Execute(null);
            Assert.True(WaitFor(() => alarms.HistoryAlarmItemList?.Count > 0), "no alarm history");
            // The history names its alarms as the active list does, through their code
            Assert.Contains(alarms.HistoryAlarmItemList, alarm => alarm.AlarmCode == active.AlarmCode && alarm.AlarmName == active.AlarmName && alarm.Description == active.Description);

            alarms.SendReportCommand.Execute(null);
            var report = Assert.Single(Directory.GetFiles(workspace.PersonalPaths.ReportsFolder, "*_history_alarms_log_*.csv"));
            Assert.Equal(alarms.HistoryAlarmItemList.Count + 1, File.ReadAllLines(report).Length);
        }
    }
}
