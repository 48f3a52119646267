/*
 * The part of MobileWorkspace that declares the fields and members the other parts use: the
 * connection state (channel, Modbus legacy manager, HTTP and NFC managers), the device identity,
 * the menu titles, the cloud login and the alarm exports.
 */
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Commissioning.Mobile.Cpco;
using ObvaVex.Commissioning.Mobile.Http;
using ObvaVex.Commissioning.Mobile.Legacy;
using ObvaVex.Commissioning.Mobile.Modbus;
using ObvaVex.Commissioning.Mobile.NFC;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.Services.Contracts;
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using ObvaVex.Commissioning.Mobile.Utils;
using ObvaVex.Commissioning.Mobile.ViewModels.DataModel;
using ObvaVex.Commissioning.Mobile.Welsalia;
using ObvaVex.Commissioning.Services;
using ObvaVex.Commissioning.Utils;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Communication;
using ObvaVex.Commissioning.Mobile.DataModels.NFC;
using ObvaVex.Components.Services;
using ObvaVex.Targeting;
using ObvaVex.Targeting.BusinessModels;
using ObvaVex.Targeting.DataLogs;
using ObvaVex.Utils;
using Newtonsoft.Json.Linq;
using Pribero.Compiler.DataModel;
using Pribero.Compiler.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace ObvaVex.Commissioning.Mobile.Services
{
    public partial class MobileWorkspace : WorkspaceDesignerViewModel
    {
        #region Fields

        private static readonly object sLock = new object();
        private ICommChannel channel;
        private string menuTitle;
        private string menuSubTitle;
        private CommunicationStatusService communicationStatus;
        private IRegistryService registryService;

        // Set by LoadWorkspaceModbus, read when the workspace is loaded (Workspace_Load)
        private ModbusReportSlaveResponse slaveIDResponse;
        private bool useDefaultProfile;
        private bool useDelay;
        private bool useCustomModbus;
        private CancellationTokenSource cts;
        private bool closing;
        private DeviceManager deviceManager;

        // The ISAI xml and the Applica section of the device, read by LoadCommissioningInfoFromIsaiXml for GetVariableInfo
        private ISAI_section_list tmpResult;
        private ApplicaOptionalSection applicaOptionalSection;

        #endregion

        #region Events

        /// <summary>
        /// Raised when the workspace is closed and the device disconnected
        /// </summary>
        public event EventHandler Disconnected;

        /// <summary>
        /// Raised when the workspace is loaded and its profile is active
        /// </summary>
        public event EventHandler LoadCompleted;

        /// <summary>
        /// Raised when <see cref="MenuTitle"/> changes
        /// </summary>
        public event EventHandler<string> MenuTitleChanged;

        /// <summary>
        /// Raised when <see cref="MenuSubTitle"/> changes
        /// </summary>
        public event EventHandler<string> MenuSubTitleChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Lock shared by the alarm readers
        /// </summary>
        protected static object SLock => sLock;

        /// <summary>
        /// The Modbus channel of the connected device; setting a new one connects a new legacy manager to it
        /// </summary>
        public ICommChannel Channel
        {
            get { return channel; }
            set
            {
                if (channel == value)
                {
                    return;
                }
                channel = value;
                LegacyManager = null;
                if (value != null)
                {
                    LegacyManager legacyManager = new LegacyManager();
                    if (legacyManager.Connect(value) == Err.NoError)
                    {
                        LegacyManager = legacyManager;
                    }
                }
                LegacyTarget = LegacyManager != null;
            }
        }

        /// <summary>
        /// The Modbus manager of the connected legacy device (null without a channel)
        /// </summary>
        public LegacyManager LegacyManager { get; private set; }

        /// <summary>
        /// Whether the device is driven directly over Modbus through the legacy manager
        /// </summary>
        public bool LegacyTarget { get; set; }

        /// <summary>
        /// The runtime target of the connected device, if any
        /// </summary>
        public RuntimeTarget CurrentTarget { get; set; }

        /// <summary>
        /// The HTTP manager of a pGDx, cpCO web or cloud workspace
        /// </summary>
        public BaseHttpManager HttpManager { get; set; }

        /// <summary>
        /// The NFC manager
        /// </summary>
        public BaseNFCManager NfcManager => IoC.Instance.Resolve<BaseNFCManager>();

        /// <summary>
        /// The registry service
        /// </summary>
        public IRegistryService RegistryService => registryService ?? (registryService = IoC.Instance.Resolve<IRegistryService>());

        /// <summary>
        /// The communication status shown to the user
        /// </summary>
        protected CommunicationStatusService CommunicationStatus => communicationStatus ?? (communicationStatus = IoC.Instance.Resolve<CommunicationStatusService>());

        /// <summary>
        /// How the device is connected
        /// </summary>
        public ConnectionType ConnectionType { get; set; }

        /// <summary>
        /// The type of the connected device
        /// </summary>
        public DeviceType ConnectedDeviceType { get; set; }

        /// <summary>
        /// The last Report Slave ID answer of the device
        /// </summary>
        public ModbusReportSlaveResponse CurrentSlaveIdResponse { get; set; }

        /// <summary>
        /// The serial number of the connected device
        /// </summary>
        public ulong CurrentSerialNumber { get; set; }

        /// <summary>
        /// The BLE name of the connected device
        /// </summary>
        public string BleDeviceName { get; set; }

        /// <summary>
        /// The name of the connected pGDx display
        /// </summary>
        public string PgdxDeviceName { get; set; }

        /// <summary>
        /// The cloud plant of the connected remote device
        /// </summary>
        public string WelsaliaPlant { get; set; }

        /// <summary>
        /// The cloud name of the connected remote device
        /// </summary>
        public string WelsaliaDeviceName { get; set; }

        /// <summary>
        /// The background colour (hex) the embedded HTML asked for
        /// </summary>
        public string UIBackgroundColor { get; set; }

        /// <summary>
        /// The parameter filter text
        /// </summary>
        public string SearchText { get; set; } = string.Empty;

        /// <summary>
        /// The names of the parameters whose data type the app cannot show
        /// </summary>
        public List<string> UnsupportedDataTypes { get; set; }

        /// <summary>
        /// Whether a workspace is loaded
        /// </summary>
        public bool DataLoaded { get; set; }

        /// <summary>
        /// Whether the device logs were checked since the connection
        /// </summary>
        public bool LogsChecked { get; set; }

        /// <summary>
        /// Whether a keep-alive Report Slave ID is sent when no write happened for a while
        /// </summary>
        public bool IsKeepAliveActive { get; set; }

        /// <summary>
        /// When the last Modbus write was executed
        /// </summary>
        public DateTime LastModbusWriteExecutedTime { get; set; }

        /// <summary>
        /// The legacy alarm texts by alarm id
        /// </summary>
        public Dictionary<string, string> LegacyAlarmsName { get; set; }

        /// <summary>
        /// How the data logs are shown
        /// </summary>
        public VisualizationType CurrentVisualizationType { get; set; }

        /// <summary>
        /// The Device Information Service of the connected BLE device (null on other channels)
        /// </summary>
        public BLEDeviceInformation BLEDeviceInformation => (Channel as CommChannelBluetoothLE)?.DeviceInformation;

        /// <summary>
        /// Whether any parameter of the workspace has tags to filter by
        /// </summary>
        public bool HasAvailableTags => Workspace?.Parameters?.Any(parameter => parameter.Tags?.Count > 0) ?? false;

        /// <summary>
        /// The OEM section of the NFC tag the workspace was loaded from
        /// </summary>
        public OEMInfoNFCHeader OemInfo { get; set; }

        /// <summary>
        /// Whether a user profile is active
        /// </summary>
        public bool UserProfileActive { get; set; }

        /// <summary>
        /// The active alarms last read from the cloud
        /// </summary>
        public List<AlarmInfoModel> ActiveCloudAlarms { get; private set; } = new List<AlarmInfoModel>();

        /// <summary>
        /// Finds the profile of the connected device
        /// </summary>
        public DeviceManager DeviceManager => deviceManager ?? (deviceManager = new DeviceManager(this));

        /// <summary>
        /// The profile of the connected device
        /// </summary>
        public DeviceConfig MachineProfile { get; set; }

        /// <summary>
        /// Whether the package of the product an NFC tag names was already on the phone
        /// </summary>
        public bool DeviceConfigFound { get; set; }

        /// <summary>
        /// The models the device profile stands for, and the one of the connected device
        /// </summary>
        public List<TargetModel> TargetModels { get; set; }

        public TargetModel ProjectTarget { get; set; }

        /// <summary>
        /// The side menu title
        /// </summary>
        public string MenuTitle
        {
            get { return menuTitle; }
            set
            {
                if (menuTitle != value)
                {
                    menuTitle = value;
                    MenuTitleChanged?.Invoke(this, value);
                }
            }
        }

        /// <summary>
        /// The side menu subtitle
        /// </summary>
        public string MenuSubTitle
        {
            get { return menuSubTitle; }
            set
            {
                if (menuSubTitle != value)
                {
                    menuSubTitle = value;
                    MenuSubTitleChanged?.Invoke(this, value);
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The phone takes the mobile web UI of the package
        /// </summary>
        public override string GetDeviceIdiom() => WorkspacePathsProvider.MOBILE_FOLDER;

        public override string GetCurrentUIFolderPath() => Paths.UIMobileFolder;

        /// <summary>
        /// Besides what the designer takes, the phone shows the manuals, the web UI, the multistate texts and the log
        /// presentations of the package and updates the firmware from it
        /// </summary>
        public override string[] GetCategoriesToDownload() => base.GetCategoriesToDownload().Concat(new[]
        {
            WorkspacePackageProvider.CATEGORY_DOCS, WorkspacePackageProvider.CATEGORY_CWEB, WorkspacePackageProvider.CATEGORY_MULTISTATE,
            WorkspacePackageProvider.CATEGORY_DATA_PRESENTATION, WorkspacePackageProvider.CATEGORY_FIRMWARE
        }).ToArray();

        /// <summary>
        /// Keeps the samples of the device's periodic and event logs in the logs database, one row per variable and time,
        /// under the serial number the log pages ask for (as DeviceInfo.SerialNumber); samples already kept are not added again
        /// </summary>
        public override void StorePeriodicLogsOnLocalCache(CommissioningInfo commissioningInfo, DeviceLogs deviceLogs, ulong serialNumber)
        {
            string deviceUUID = $"{serialNumber:X16}";
            ILogsDbService database = IoC.Instance.Resolve<ILogsDbService>();
            Dictionary<string, DateTime> lastKept = (database.GetItemsForDeviceAsync(deviceUUID).Result ?? new List<LogItem>())
                .GroupBy(item => item.LogName).ToDictionary(group => group.Key, group => group.Max(item => item.Date));

            List<LogItem> items = (deviceLogs?.Logs ?? new BaseDataLog[0]).Where(log => log.Kind != LogKind.Alarm)
                .SelectMany(log => log.Variables.SelectMany(variable => variable.Samples
                    .Select(sample => (date: DateAndTime.MinValue.AddSeconds(sample.TimeStamp), sample.Value))
                    .Where(sample => sample.Value != null && (!lastKept.TryGetValue(log.Name, out DateTime last) || sample.date > last))
                    .Select(sample =>
                    {
                        DataTypeConverter.TryParseValue(Convert.ToString(sample.Value), variable.DataKind, out ValueUnion value);
                        string uom = commissioningInfo?.GetParameter(variable.Name)?.UoM;
                        return new LogItem(sample.date, value, variable.DataKind, string.IsNullOrEmpty(uom) ? null : UnitOfMeasure.Parse(uom), null)
                        {
                            DeviceUUID = deviceUUID, VarName = variable.Name, LogId = log.ID.ToString(), LogName = log.Name, LogType = (int)log.Kind
                        };
                    })))
                .ToList();
            database.SaveItemsAsync(items).Wait();
        }

        public override void OnLoadCompleted()
        {
            base.OnLoadCompleted();
            DataLoaded = true;
            LoadCompleted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Builds the commissioning info from the ISAI xml of the product: one parameter and one Modbus layout entry
        /// per Modbus slave point, plus the log variables as a log layout. Loads the unit conversions of the xml too.
        /// </summary>
        /// <param name="isaiFile">The ISAI xml file.</param>
        /// <param name="applicaSection">The Applica section of the device (its unit of measurement zone); may be null.</param>
        /// <returns>The commissioning info, or null if the file cannot be read</returns>
        public CommissioningInfo LoadCommissioningInfoFromIsaiXml(string isaiFile, ApplicaOptionalSection applicaSection)
        {
            tmpResult = ISAIHelper.Load(isaiFile);
            applicaOptionalSection = applicaSection;
            if (tmpResult == null)
            {
                return null;
            }
            ISAIConversionService.Load(tmpResult);

            ISAI_ModbusSlavePointT[] points = (tmpResult.isai_line?.Items ?? new ISAI_LineFileItemT[0])
                .OfType<ISAI_ModbusSlaveLineFileItemT>()
                .SelectMany(line => line.p ?? new ISAI_ModbusSlavePointT[0])
                .ToArray();
            ISAI_LogVarT[] logVars = tmpResult.isai_log?.var ?? new ISAI_LogVarT[0];

            List<ParameterInfo> parameters = points.Select(point => GetModbusPointParameter(tmpResult, applicaSection, point)).ToList();
            parameters.AddRange(logVars.Select(GetVariableInfo).Where(logParameter => !parameters.Any(parameter => parameter.Name == logParameter.Name)));

            return new CommissioningInfo
            {
                Info = new ApplicationInfo { Name = tmpResult.swName, Version = tmpResult.swVers },
                Parameters = parameters.ToArray(),
                Layouts = new[]
                {
                    new CommissioningLayoutInfo
                    {
                        Name = CommissioningInfo.ParametersLayoutName,
                        Type = CommissioningLayoutType.Modbus,
                        Parameters = points.Select(point => GetModbusPointLayout(tmpResult, point, (int)tmpResult.end)).ToArray()
                    },
                    new CommissioningLayoutInfo
                    {
                        Name = "Logs",
                        Type = CommissioningLayoutType.Log,
                        Parameters = logVars.Select(logVar => GetLogVarLayout(tmpResult, logVar)).ToArray()
                    }
                }
            };
        }

        /// <summary>
        /// Gets the target OEM info from the OEM section of an NFC tag; the OV codes fall back to the OEM ones
        /// </summary>
        public static Communication.CommMasterTypes.OemInfo GetFromOemInfo(OEMInfoNFCHeader header)
        {
            return new Communication.CommMasterTypes.OemInfo
            {
                MachineCode = header.MachineCode,
                OV_MachineCode = header.OvOEMId.IsValid() ? header.OvMachineCode : header.MachineCode,
                OemField1 = header.OEMField1,
                OemField2 = header.OEMField2,
                OemField3 = header.OEMField3,
                OemId = header.OEMId,
                OV_OemID = header.OvOEMId.IsValid() ? header.OvOEMId : header.OEMId,
                ProductionDate = CommUtils.FromDeviceTime(header.OEMProductionDate),
            };
        }

        /// <summary>
        /// Closes the workspace when the channel is disconnected
        /// </summary>
        private void OnConnectionStatusChanged(object sender, ConnectionStatus status)
        {
            if (status == ConnectionStatus.Disconnected)
            {
                cts?.Cancel();
                Close().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Keeps the active alarms read from the cloud
        /// </summary>
        private void ActiveCloudAlarmsInfo(List<AlarmInfoModel> alarms)
        {
            ActiveCloudAlarms = alarms ?? new List<AlarmInfoModel>();
        }

        /// <summary>
        /// Writes one stored log (all its variables) to a ';'-separated CSV file in the reports folder and adds its path to <paramref name="results"/>
        /// </summary>
        private void ExportLogGroupToCsv(IGrouping<string, LogItem> group, string deviceName, string date, List<string> results)
        {
            StringBuilder csv = new StringBuilder();
            csv.AppendLine("Timestamp;Variable;Value;Unit");
            foreach (LogItem item in group.OrderBy(l => l.Date).ThenBy(l => l.VarName))
            {
                csv.AppendLine($"{item.TimeStampString};{CsvField(item.VarName)};{CsvField(item.TextValue)};{CsvField(item.UomSymbol)}");
            }
            string fileName = ApplicationUtils.RemoveInvalidCharacters($"{deviceName}_{TargetOemInfo.OV_MachineCode}_{Workspace.Info.Version}_{group.Key}_log_{date}.csv");
            results.Add(WriteReport(fileName, csv.ToString()));
        }

        /// <summary>
        /// Writes the device information (name;value) to a CSV file in the reports folder
        /// </summary>
        /// <returns>The path of the file, or null if it could not be written</returns>
        private string CreateInfoCSV(IEnumerable<InfoViewModel.InfoAdapter> infos, string fileName)
        {
            StringBuilder csv = new StringBuilder();
            csv.AppendLine("Name;Value");
            foreach (InfoViewModel.InfoAdapter info in infos)
            {
                csv.AppendLine($"{CsvField(info.Name)};{CsvField(info.Value)}");
            }
            return WriteReport(ApplicationUtils.RemoveInvalidCharacters(fileName), csv.ToString());
        }

        private string WriteReport(string fileName, string text)
        {
            try
            {
                Directory.CreateDirectory(PersonalPaths.ReportsFolder);
                string path = PathUtils.Combine(PersonalPaths.ReportsFolder, fileName);
                File.WriteAllText(path, text, Encoding.UTF8);
                return path;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads a piece of the device's log file (file 1000) for <see cref="DeviceLogs"/>
        /// </summary>
        public string HandleReadLegacyLogData(uint offset, uint size, out byte[] data)
        {
            return HandleReadLegacyFile(LegacyManager.LOGS_FILE_NUBER, offset, size, out data);
        }

        /// <summary>
        /// Reads a piece of the device's alarm history file (file 3000) for <see cref="DeviceLogs"/>
        /// </summary>
        public string HandleReadLegacyAlarmsLogData(uint offset, uint size, out byte[] data)
        {
            return HandleReadLegacyFile(LegacyManager.ALARMS_HISTORY_FILE_NUBER, offset, size, out data);
        }

        private string HandleReadLegacyFile(int fileNumber, uint offset, uint size, out byte[] data)
        {
            data = null;
            if (LegacyManager == null || CurrentSlaveIdResponse == null)
            {
                return ApplicaStrings.UnableToLoadWorkspace;
            }
            try
            {
                data = LegacyManager.ReadLog((int)size, (int)offset, CurrentSlaveIdResponse.SlaveAddress, fileNumber);
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            return data == null || data.Length < size ? ApplicaStrings.UnableToLoadWorkspace : null;
        }

        /// <summary>
        /// The alarm history of the device: one entry per alarm start, closed by its end
        /// </summary>
        public List<AlarmInfoModel> LoadAlarmsDataHistory()
        {
            List<AlarmInfoModel> result = new List<AlarmInfoModel>();
            lock (SLock)
            {
                AlarmDataLog log = RetrieveLegacyAlarmsHistory(new LoadingOperation(null, null, 1000, -1));
                List<ParamNameCode> alarms = GetAlarmsParameterAssociationList();
                foreach (AlarmDataLog.AlarmData alarm in (log?.Datas ?? new AlarmDataLog.AlarmData[0]).OrderBy(a => a.TimeStamp).ThenBy(a => a.EventType))
                {
                    string code = alarm.ID.ToString();
                    // Named through the alarm whose code it is, as the active alarms are
                    Parameter owner = alarms.FirstOrDefault(a => a.ParamCode?.Value == code)?.ParamName;
                    string text = owner?.Description ?? (LegacyAlarmsName != null && LegacyAlarmsName.TryGetValue(code, out string key) ? ActiveLanguage.GetValue(key) : string.Empty);
                    FindIfExistingOnListAndUpdateIt(result, alarm.EventType == 0U ? AlarmStatus.Active : AlarmStatus.NotAcknowledged, alarm.TimeStamp.ToLocalTime(), code, owner?.Name ?? code, text);
                }
            }
            return result;
        }

        /// <summary>
        /// Writes the alarms to a ';'-separated CSV file in the reports folder
        /// </summary>
        /// <returns>The path of the file, or null if it could not be written</returns>
        public string CreateAlarmsCSV(List<AlarmInfoModel> alarms, string fileName, bool history)
        {
            StringBuilder csv = new StringBuilder();
            csv.AppendLine(history ? "Code;Name;Description;Start;End" : "Code;Name;Description");
            foreach (AlarmInfoModel alarm in alarms ?? new List<AlarmInfoModel>())
            {
                string line = $"{CsvField(alarm.AlarmCode)};{CsvField(alarm.AlarmName)};{CsvField(alarm.Description)}";
                if (history)
                {
                    line += $";{alarm.DateTimeStartText};{alarm.DateTimeEnd?.ToString(DateUtils.DateTimeFormat) ?? string.Empty}";
                }
                csv.AppendLine(line);
            }
            return WriteReport(ApplicationUtils.RemoveInvalidCharacters(fileName), csv.ToString());
        }

        private static string CsvField(string value)
        {
            value = value ?? string.Empty;
            return value.IndexOfAny(new[] { ';', '"', '\n', '\r' }) >= 0 ? "\"" + value.Replace("\"", "\"\"") + "\"" : value;
        }

        /// <summary>
        /// Exports the alarms, the logs and the device information to a zip in the reports folder
        /// </summary>
        public void ExportAll()
        {
            ExportLogsAndInfoCSV();
        }

        /// <summary>
        /// Flashes a firmware file on the connected runtime target
        /// </summary>
        /// <returns>The error, or null</returns>
        public string FullDownloadSmart(byte[] file, LoadingOperation operation)
        {
            return CurrentTarget == null ? ApplicaStrings.UnableToLoadWorkspace : CurrentTarget.FullDownloadSmart(file, operation);
        }

        /// <summary>
        /// Reads the expiry (UTC) from the "exp" claim of a JWT; DateTime.MinValue if it has none
        /// </summary>
        public static DateTime GetJwtExpirationDate(string jwtToken)
        {
            string[] parts = jwtToken?.Split('.');
            if (parts == null || parts.Length < 2)
            {
                return DateTime.MinValue;
            }
            try
            {
                string payload = parts[1].Replace('-', '+').Replace('_', '/');
                payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
                JToken exp = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)))["exp"];
                return exp == null ? DateTime.MinValue : DateTimeOffset.FromUnixTimeSeconds(exp.Value<long>()).UtcDateTime;
            }
            catch (Exception)
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Logs in to the content cloud and stores the JWT under "ContentToken", with the tenant, user and password that the
        /// account page and the remote plants read
        /// </summary>
        /// <returns>The JWT, or null on failure</returns>
        public static string WelsaliaLogin(IRegistryService registry, string tenant, string user, string password)
        {
            using (var response = WelsaliaAPI.PostWelsaliaToken(tenant, user, password).GetAwaiter().GetResult())
            {
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return null;
                }
                string jwt = JObject.Parse(response.Content.ReadAsStringAsync().GetAwaiter().GetResult())["jwt"]?.ToString();
                if (!string.IsNullOrWhiteSpace(jwt))
                {
                    registry?.TrySetValue("ContentToken", jwt);
                    registry?.TrySetValue("ContentTenant", tenant);
                    registry?.TrySetValue("ContentUser", user);
                    registry?.TrySetValue("ContentPassword", password);
                }
                return jwt;
            }
        }

        #endregion
    }
}
