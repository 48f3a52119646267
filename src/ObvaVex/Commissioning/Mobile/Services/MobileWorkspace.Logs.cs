/*
 * Handles device log work for the mobile workspace: checking a connected device for new logs,
 * pulling them into local storage, exporting stored log items as Excel workbooks sent by mail,
 * clearing stored logs and presets, and listing active alarms. Legacy devices follow one sequence
 * in both the check and the retrieval. The code reads the device clock and builds a DeviceLogs
 * object. On non-PJ devices it then reads a 40-byte compression header and goes on only when the
 * header reports no compression, with log reads starting right after it. Both export paths turn
 * LogItems into one row per timestamp, with parameter descriptions, before handing the files to
 * SendAttachmentsViaMail.
 */
using GalaSoft.MvvmLight.Ioc;
using ObvaVex.Communication;
using ObvaVex.Components;
using ObvaVex.Components.Services;
using ObvaVex.Services;
using ObvaVex.Targeting;
using ObvaVex.Targeting.DataLogs;
using ObvaVex.Utils;
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.Extensions;
using ObvaVex.Commissioning.Mobile.Http;
using ObvaVex.Commissioning.Mobile.Legacy;
using ObvaVex.Commissioning.Mobile.Modbus;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.Services.Contracts;
using ObvaVex.Commissioning.Mobile.Utils;
using ObvaVex.Commissioning.Mobile.ViewModels.DataModel;
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using ObvaVex.Commissioning.Resources;
using ObvaVex.Commissioning.Services;
using ObvaVex.Commissioning.Utils;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Commissioning.WebServices;
using CsvHelper;
using CsvHelper.Configuration;
using ICSharpCode.SharpZipLib.Zip;
using ObvaVex.CloudServices;
using Plugin.Permissions;
using SQLite;
using GDS.XLSX;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Com = System.Runtime.InteropServices.ComTypes;

namespace ObvaVex.Commissioning.Mobile.Services
{
    public partial class MobileWorkspace : WorkspaceDesignerViewModel
    {
        public void LoadWorkspaceHttp(string oemID, string projectGUID, string version, string machineCode, ObvaVex.Targeting.ParameterInfo[] parametersInfo, ObvaVex.Targeting.LanguageData[] metricsLanguages, Func<ObvaVex.Targeting.ParameterInfo, BaseHttpWatch> createWatch, string[] filterNames = null)
        {
            // Connection-loss handling is hooked up before the load starts, so a drop during the
            // cloud check and workspace load reaches HttpManager_ConnectionLost.
            HttpManager.ConnectionLost += HttpManager_ConnectionLost;

            // The title marks this as step 1 of 2 of the workspace load; TryLoadWorkspaceAsync
            // receives the same operation so it can update the progress it shows.
            LoadingOperation operation = new LoadingOperation(CommissioningStrings.CheckingCloudContent, string.Format(CommissioningStrings.LoadWorkspaceTitle, 1, 2));

            this.LoadingService.ExecuteOperationAsync(operation, () => this.TryLoadWorkspaceAsync(version, oemID, projectGUID, machineCode, metricsLanguages, parametersInfo, operation, filterNames, createWatch));
        }

        /// <summary>
        /// Returns null on success and a user-facing message on failure, so callers test for null
        /// rather than for a flag; ActiveProfile changes only when a profile is obtained.
        /// </summary>
        public string SetProfile(CancellationToken? token = null)
        {
            string[] profileNames = Workspace.Profiles?.Select(p => p.Name).ToArray();

            // A workspace with no profiles, or a null Profiles collection, fails before
            // TryAccessToProfile is tried.
            if (profileNames == null || profileNames.Length == 0)
                return ApplicaStrings.MissingProfiles;

            var profile = TryAccessToProfile(token);

            if (profile != null)
            {
                ActiveProfile = profile;
                return null;
            }

            return ApplicaStrings.MissingProfiles;
        }

        /// <summary>
        /// Returns whether the device holds logs newer than those already known, and sets
        /// LogsChecked once the check has run; with stopMonitoring true, live monitoring is paused
        /// so the log reads do not share the link with monitoring traffic.
        /// </summary>
        public bool CheckForNewLogs(bool stopMonitoring = true)
        {
            bool newLogs = false;

            if (stopMonitoring)
            {
                this.StopMonitoring();
            }

            if (LegacyTarget)
            {
                try
                {
                    var deviceDateResponse = LegacyManager.GetDeviceDateTime(this.CurrentSlaveIdResponse.SlaveAddress);

                    // Takes ByteCount bytes from the response frame starting at index 3 and maps
                    // each byte to one char, giving the text that DateTime.Parse turns into the
                    // device time; when the device does not answer, current UTC time is used
                    // instead.
                    string dateTimeStr = deviceDateResponse == null ? null : new string(deviceDateResponse.MessageFrame.Slice(3, deviceDateResponse.ByteCount).Select(b => (char)b).ToArray());
                    DeviceLogs setPoints = new DeviceLogs(CurrentCommissioningInfo, deviceDateResponse == null ? DateTime.UtcNow : DateTime.Parse(dateTimeStr));
                                        
                    uint currentLogStartAddress = 0;

                    //CJ50 COMPRESSED LOGS SEEK
                    if (ConnectedDeviceType != DeviceType.PJ)
                    {
                        // Reads the first 40 bytes of the log area, which CompressionHeader.Parse
                        // interprets; any read error message makes the check report no new logs.
                        string errorMessage = HandleReadLegacyLogData(currentLogStartAddress, 40u, out byte[] headerData);
                        
                        if (!string.IsNullOrWhiteSpace(errorMessage))
                            return false;

                        var compressionHeader = CompressionHeader.Parse(headerData);
                        // Only a parsed header whose type equals CompressionType.None is accepted;
                        // a missing header or any compressed layout ends the check with false.
                        if (compressionHeader == null || compressionHeader.CompressionType != (ushort)ObvaVex.Compression.CompressionType.None)
                        {
                            return false;
                        }

                        // Moves the read start past the 40-byte header, so for non-PJ devices log
                        // records are read from address 40; PJ devices start at 0.
                        currentLogStartAddress += 40u;
                    }
                    //CJ50 COMPRESSED LOGS SEEK

                    newLogs = setPoints.CheckForNewLogs(this.HandleReadLegacyLogData, currentLogStartAddress, out string errorString);
                }
                catch
                {
                    // Any exception during the legacy read, including a device date that
                    // DateTime.Parse rejects, is treated as no new logs.
                    newLogs = false;
                }
            }
            else
            {
                // Non-legacy targets answer through the target itself; with no target or no
                // commissioning info the result is false.
                newLogs = this.CurrentTarget != null && this.CurrentCommissioningInfo != null ? this.CurrentTarget.CheckForLogUpdates(this.CurrentCommissioningInfo) : false;
            }

            if (stopMonitoring)
            {
                this.StartMonitoring();
            }

            LogsChecked = true;

            return newLogs;
        }

        /// <summary>
        /// Dispatches to the legacy or the standard retrieval path; the operation is passed through
        /// so the chosen path can report progress on it.
        /// </summary>
        public void RetrieveLogsFromDevice(LoadingOperation operation, bool stopMonitoring = false)
        {
            if (stopMonitoring)
            {
                this.StopMonitoring();
            }

            if (LegacyTarget)
            {
                RetrieveLogsFromLegacy(operation);
            }
            else
            {
                this.RetrieveLogsFromTarget(operation);
            }
        
            if (stopMonitoring)
            {
                this.StartMonitoring();
            }
        }

        /// <summary>
        /// Reads logs from a legacy device, stores them in the cloud-log cache and the local
        /// periodic-log cache, and, when a shadow path is configured, also writes a copy and any
        /// error text there. resultString acts as the error channel: null or blank means success,
        /// any other text is shown as a warning at the end.
        /// </summary>
        public void RetrieveLogsFromLegacy(LoadingOperation operation)
        {
            // Commissioning info, workspace data and a slave-ID response are all needed; without
            // any one of them the method returns without reading or showing anything.
            if (this.CurrentCommissioningInfo == null || this.CurrentWorkspaceData == null || CurrentSlaveIdResponse == null)
                return;

            var deviceDateResponse = LegacyManager.GetDeviceDateTime(this.CurrentSlaveIdResponse.SlaveAddress);

            string dateTimeStr = deviceDateResponse == null ? null : new string(deviceDateResponse.MessageFrame.Slice(3, deviceDateResponse.ByteCount).Select(b => (char)b).ToArray());
            DeviceLogs setPoints = new DeviceLogs(CurrentCommissioningInfo, deviceDateResponse == null ? DateTime.UtcNow : DateTime.Parse(dateTimeStr));
                        
            string resultString = null;
            string exceptionStacktrace = null;
            try
            {
                uint currentLogStartAddress = 0;

                //CJ50 COMPRESSED LOGS SEEK
                if (ConnectedDeviceType != DeviceType.PJ)
                {
                    // Same header check as CheckForNewLogs: a read error or a compressed header
                    // ends the retrieval silently, before any caching or dialog.
                    string errorMessage = HandleReadLegacyLogData(currentLogStartAddress, 40u, out byte[] headerData);
                    
                    if (!string.IsNullOrWhiteSpace(errorMessage))
                        return;

                    var compressionHeader = CompressionHeader.Parse(headerData);
                    if (compressionHeader == null || compressionHeader.CompressionType != (ushort)ObvaVex.Compression.CompressionType.None)
                    {
                        return;
                    }

                    currentLogStartAddress += 40u;
                }
                //CJ50 COMPRESSED LOGS SEEK

                resultString = setPoints.RetrieveLogs(this.HandleReadLegacyLogData, currentLogStartAddress, true, GetLastManagedTargetLogDate(), operation);
                
            }
            catch (Exception e)
            {
                // The inner exception's message is preferred when there is one, and the stack
                // trace is kept for the shadow error file below.
                resultString = (e.InnerException ?? e).Message;
                exceptionStacktrace = e.StackTrace;
            }

            if (string.IsNullOrWhiteSpace(resultString) && setPoints != null)
            {
                // Logs from a legacy read carry no position, so the geolocation is set to Unknown
                // before caching.
                setPoints.Geolocation = GeolocationPosition.Unknown;
                // A null path here selects the default cache location; the shadow copy further
                // down uses the configured shadow path instead.
                setPoints.CacheCloudLogsInfo(this.CurrentCommissioningInfo, this.CurrentWorkspaceData.Languages, null, CurrentSerialNumber, BleDeviceName);

                StorePeriodicLogsOnLocalCache(this.CurrentCommissioningInfo, setPoints, this.CurrentSerialNumber);
            }

            if (!string.IsNullOrWhiteSpace(ApplicationSettings.LegacyShadowLogsPath))
            {
                // The error file is written only when there is result text, even if that text is
                // blank.
                if (resultString != null)
                {
                    // The file name joins the local time in the pattern yyyy-MM-dd-HH.mm.ss, the
                    // device serial number and _LogsErrors.txt, inside the shadow folder under the
                    // application data directory.
                    string errorFilePath = PathUtils.Combine(CommissioningConstants.ApplicationDataDir, ApplicationSettings.LegacyShadowLogsPath, DateTime.Now.ToString("yyyy-MM-dd-HH.mm.ss") + "_" + this.DeviceInfo.SerialNumber + "_LogsErrors.txt");

                    if (System.IO.File.Exists(errorFilePath))
                        System.IO.File.Delete(errorFilePath);

                    // The shadow folder may not exist yet, so it is created before the write.
                    Directory.CreateDirectory(PathUtils.Combine(CommissioningConstants.ApplicationDataDir, ApplicationSettings.LegacyShadowLogsPath));
                    System.IO.File.WriteAllText(errorFilePath, resultString + Environment.NewLine + Environment.NewLine + exceptionStacktrace);
                }

                // The shadow copy of the cache is written whether or not the retrieval succeeded.
                setPoints.CacheCloudLogsInfo(this.CurrentCommissioningInfo, this.CurrentWorkspaceData.Languages, ApplicationSettings.LegacyShadowLogsPath, CurrentSerialNumber, BleDeviceName);
            }

            if (resultString != null)
            {
                DialogService.ShowMessage(new DialogMessageSettings(resultString, DialogMessageType.Warning, DialogButton.OK));
            }
        }

        /// <summary>
        /// Exports the given samples as one Excel workbook and mails it. The export runs as a
        /// loading operation, and the mail step is scheduled 500 ms later through
        /// TaskUtils.DoActionDelayed. That step reads the attachments list the export adds to, and
        /// sends the mail with that list.
        /// </summary>
        public void SendEventLogs(string fileName, IEnumerable<LogItem> samples, ExportType exportType, VisualizationType visualizationType)
        {
            // A missing serial number or an empty sample set stops the export with an information
            // dialog; Count() enumerates the samples once here.
            if (string.IsNullOrWhiteSpace(this.DeviceInfo?.SerialNumber) || samples == null || samples.Count() <= 0)
            {
                DebugLogsUtils.WriteLine(string.Format("[{0}] {1}", DateTime.UtcNow, ApplicaStrings.NoLogsToExport));
                IoC.Instance.Resolve<IDialogService>().ShowMessage(new DialogMessageSettings(ApplicaStrings.NoLogsToExport, null, DialogMessageType.Information, DialogButton.OK));
                return;
            }

            List<string> attachments = new List<string>();
            string receiverMails = LogSettingsViewModel.GetDefaultMails();
            string deviceName = BleDeviceName;

            // The file name base is the caller's name, else the subtitle from the log settings,
            // else DataExport, placed in the databases directory.
            string attachmentSubtitle = !string.IsNullOrWhiteSpace(fileName) ? fileName : LogSettingsViewModel.GetAttachmentSubtitle();
            string partialFilePath = Path.Combine(CommissioningConstants.DatabasesDir, 
                string.IsNullOrWhiteSpace(attachmentSubtitle) ? "DataExport" : attachmentSubtitle);

            LoadingOperation operation = new LoadingOperation(ApplicaStrings.PleaseWait, ApplicaStrings.Loading);
            LoadingService.ExecuteOperation(operation, async () =>
            {
                // Write Excel file
                try
                {
                    // Example: base DataExport and device Pump1 give "DataExport - Pump1 -
                    // <time>.xlsx", with characters not allowed in file names removed from the
                    // formatted time.
                    string filePath = partialFilePath + " - " + deviceName + " - " + ApplicationUtils.RemoveInvalidCharacters(DateTime.Now.ToString(DateUtils.DateTimeFormat)) + ".xlsx";
                    // Builds one row per distinct Date, in ascending order. Each row takes the
                    // TimeStampString of its first item and keeps one log per VarName, the first
                    // one met, sorted by name. For example, items Temp, Pressure, Temp at one time
                    // give a row holding Pressure and Temp.
                    List<LogsForTimestamp> excelValues = samples
                        .GroupBy(log => log.Date)
                            .OrderBy(timeStampGroup => timeStampGroup.Key)
                            .Select(timestampGroup => new LogsForTimestamp()
                            {
                                TimestampString = timestampGroup.FirstOrDefault()?.TimeStampString,
                                AssociatedLogs = timestampGroup.DistinctBy(log => log.VarName).OrderBy(log => log.VarName).ToList()
                            })
                            .ToList();

                    // Keeps only the parameters named in the first row and orders them by their
                    // position in that row, so the description columns follow the same name order.
                    // Example: a first row of A and C, with workspace parameters C, B and A, gives
                    // entries for A and then C.
                    Dictionary<string, string> paramNameDescriptionDict = Workspace.Parameters
                        .Where(param => excelValues.First().AssociatedLogs.Select(l => l.VarName).Contains(param.Name))
                        .Select(param => new Tuple<string, string>(param.Name, param.Description))
                        .OrderBy(t => excelValues.First().AssociatedLogs.Select(l => l.VarName).ToList().IndexOf(t.Item1))
                        .ToDictionary(t => t.Item1, t => t.Item2);

                    ExcelUtils.WriteTwoWayTable(filePath, excelValues, paramNameDescriptionDict);

                    // Only a workbook that exists on disk is attached, so a failed write leaves
                    // the list unchanged.
                    if (File.Exists(filePath))
                    {
                        attachments.Add(filePath);
                    }
                }
                catch (Exception ex)
                {
                    DebugLogsUtils.WriteLine(string.Format("[{0}] {1} \r\n\r\n{2}", DateTime.UtcNow, ApplicaStrings.EventLogsExportException, ex.StackTrace));
                    IoC.Instance.Resolve<IDialogService>().ShowMessage(new DialogMessageSettings(ApplicaStrings.EventLogsExportException + " \r\n\r\n" + ex.Message, 
                        null, DialogMessageType.Error, DialogButton.OK));
                }
            });

            TaskUtils.DoActionDelayed(500, () => 
            {
                string deviceMachineCode = TargetOemInfo.OV_MachineCode;
                string deviceVersion = Workspace.Info?.Version;

                string mailSubject = ApplicaStrings.DataExportMailSubject + " " + deviceName + " [" + deviceMachineCode + " v" + deviceVersion + "]";

                // Default receivers are stored as one comma-separated string; with none
                // configured, null is passed as the recipient list.
                SendAttachmentsViaMail(mailSubject, attachments, receiverMails?.Split(','));
            }, "SendEventLogs");
        }
     
        /// <summary>
        /// Periodic-log export currently uses the same workbook and mail path as event logs.
        /// </summary>
        public void SendPeriodicLogs(string fileName, IEnumerable<LogItem> samples, ExportType exportType, VisualizationType visualizationType)
        {
            // This method eventually will differentiate from Event logs
            SendEventLogs(fileName, samples, exportType, visualizationType);
        }

        /// <summary>
        /// Sends stored periodic logs by mail after a connection, but only when the registry
        /// enables both log download on connection and the send prompt; either flag missing counts
        /// as false. The user is asked first, and each log name becomes its own workbook.
        /// </summary>
        public void SendPeriodicLogs(DateTime? startTimeUtc = null, DateTime? endTimeUtc = null)
        {
            RegistryService.TryGetValue("LogMgmtDownloadOnConnection", out bool retriveLogs, false);
            RegistryService.TryGetValue("LogMgmtAskSendLogsOnConnection", out bool sendLogByMailConfigurationEnabled, false);

            if (!retriveLogs || !sendLogByMailConfigurationEnabled)
                return;

            string receiverMails = LogSettingsViewModel.GetDefaultMails();
            string attachmentSubtitle = LogSettingsViewModel.GetAttachmentSubtitle();
            string partialFilePath = Path.Combine(CommissioningConstants.DatabasesDir,
                string.IsNullOrWhiteSpace(attachmentSubtitle) ? "DataExport" : attachmentSubtitle);

            LoadingOperation operation = new LoadingOperation(ApplicaStrings.PleaseWait, ApplicaStrings.Loading);
            this.LoadingService.ExecuteOperationAsync(operation, () =>
            {
                try
                {
                    // Blocks until the stored logs for the period are loaded and grouped by
                    // LogName; a null or empty result ends the send without a prompt.
                    List<IGrouping<string, LogItem>> logsGrouperByLogName = this.RetrieveGroupedLogs(this.DeviceInfo?.SerialNumber, startTimeUtc, endTimeUtc);
                    if (logsGrouperByLogName == null || logsGrouperByLogName.Count <= 0)
                        return;

                    DialogResult dialogResult = this.DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.LogFeatureAskToSendExport, DialogMessageType.Warning, DialogButton.YesNo));
                    if (dialogResult != DialogResult.Yes)
                        return;

                    // Retrieve the auto_send preset for right log retrieving
                    LogManagementViewModel logManagementVM = IoC.Instance.Resolve<LogManagementViewModel>();
                    // The AUTO_SEND preset from the data presentation folder, if present, limits
                    // the export to the log names in its data associations; without it every log
                    // group is sent.
                    IniDataFilter autoSend = logManagementVM.LoadFiltersFromPath(this.Paths.DataPresentationFolder)
                        .FirstOrDefault(filter => filter.VisualizationType == VisualizationType.AUTO_SEND);

                    if (autoSend != null)
                        logsGrouperByLogName = logsGrouperByLogName.Where(group => autoSend.DataAssociation.Select(assoc => assoc.LogName).Contains(group.Key)).ToList();

                    List<string> attachments = new List<string>();

                    string deviceName = BleDeviceName;

                    long nowUnixTimeStamp = Convert.ToUInt32(DateTime.UtcNow.Subtract(DateAndTime.MinValue).TotalSeconds);
                    int dayCountToExport = LogSettingsViewModel.DayCountToExport();
                    
                    logsGrouperByLogName.ForEach(group =>
                    {
                        // The log name is part of each file name so the workbooks for different
                        // groups do not collide, for example "DataExport - Pump1 - Alarms -
                        // <time>.xlsx".
                        string filePath = partialFilePath + " - " + deviceName + " - " + group.Key + " - " + ApplicationUtils.RemoveInvalidCharacters(DateTime.Now.ToString(DateUtils.DateTimeFormat)) + ".xlsx";

                        // Same row building as in SendEventLogs, applied to one log-name group at
                        // a time.
                        List<LogsForTimestamp> excelValues = group
                            .GroupBy(log => log.Date)
                            .OrderBy(timeStampGroup => timeStampGroup.Key)
                            .Select(timestampGroup => new LogsForTimestamp()
                            {
                                TimestampString = timestampGroup.FirstOrDefault()?.TimeStampString,
                                AssociatedLogs = timestampGroup.DistinctBy(log => log.VarName).OrderBy(log => log.VarName).ToList()
                            })
                            .ToList();

                        Dictionary<string, string> paramNameDescriptionDict = Workspace.Parameters
                            .Where(param => excelValues.First().AssociatedLogs.Select(l => l.VarName).Contains(param.Name))
                            .Select(param => new Tuple<string, string>(param.Name, param.Description))
                            .OrderBy(t => excelValues.First().AssociatedLogs.Select(l => l.VarName).ToList().IndexOf(t.Item1))
                            .ToDictionary(t => t.Item1, t => t.Item2);

                        ExcelUtils.WriteTwoWayTable(filePath, excelValues, paramNameDescriptionDict);

                        if (File.Exists(filePath))
                        {
                            attachments.Add(filePath);
                        }
                    });

                    string deviceMachineCode = this.TargetOemInfo.OV_MachineCode;
                    string deviceVersion = this.Workspace.Info?.Version;

                    string mailSubject = ApplicaStrings.DataExportMailSubject + " " + deviceName + " [" + deviceMachineCode + " v" + deviceVersion + "]";
                    // All workbooks for this send go out in a single mail with the same subject
                    // format as the event-log export.
                    this.SendAttachmentsViaMail(mailSubject, attachments, receiverMails?.Split(','), null, null);
                }
                catch (Exception ex)
                {
                    // ignored
                }
            });
        }

        /// <summary>
        /// Removes the named presets from the personal data and description INI files; both files
        /// are saved even when no key matched. Keys are matched as section names, and shared
        /// presets outside the personal folder are not touched.
        /// </summary>
        public void ResetLogPresets(IEnumerable<string> presetKeys)
        {
            if (presetKeys == null || presetKeys.Count() <= 0)
                return;

            if (!System.IO.Directory.Exists(this.PersonalPaths.DataPresentationFolder))
                return;

            // Both files are opened as UTF-8, so saving writes them back in the same encoding.
            INIFile personalDataIniFile = new INIFile(PathUtils.Combine(this.PersonalPaths.DataPresentationFolder, Constants.DATA_INI_FILE_NAME)) { Encoding = Encoding.UTF8 };
            INIFile personalDescIniFile = new INIFile(PathUtils.Combine(this.PersonalPaths.DataPresentationFolder, Constants.DESCR_INI_FILE_NAME)) { Encoding = Encoding.UTF8 };
            presetKeys.ForEach(k => 
            {
                if (personalDataIniFile.SectionExists(k))
                    personalDataIniFile.Remove(k);

                if (personalDescIniFile.SectionExists(k))
                    personalDescIniFile.Remove(k);
            });

            personalDataIniFile.Save();
            personalDescIniFile.Save();
        }

        /// <summary>
        /// Returns null rather than an empty list when the ID is blank or the database has no logs
        /// for the device; null bounds are passed through to the logs database service unchanged.
        /// </summary>
        public async Task<List<LogItem>> RetrieveStoredLogsForDeviceForPeriodAsync(string deviceUUID, DateTime? startTimeUtc, DateTime? endTimeUtc)
        {
            if (string.IsNullOrWhiteSpace(deviceUUID))
                return null; // nothing to return (no logs for this device)

            if (!IoC.Instance.Resolve<ILogsDbService>().HasLogsForDevice(deviceUUID))
                return null;

            return await IoC.Instance.Resolve<ILogsDbService>().GetItemsForDeviceForPeriodAsync(deviceUUID, startTimeUtc, endTimeUtc);
        }

        /// <summary>
        /// Same null rules as the period variant, but returns every stored item for the device.
        /// </summary>
        public async Task<List<LogItem>> RetrieveStoredLogsForDeviceAsync(string deviceUUID)
        {
            if (string.IsNullOrWhiteSpace(deviceUUID))
                return null; // nothing to return (no logs for this device)

            if (!IoC.Instance.Resolve<ILogsDbService>().HasLogsForDevice(deviceUUID))
                return null;

            return await IoC.Instance.Resolve<ILogsDbService>().GetItemsForDeviceAsync(deviceUUID);
        }

        /// <summary>
        /// Loads and groups the stored logs synchronously: the work runs as a loading operation,
        /// and the calling thread waits on the event until that operation finishes.
        /// </summary>
        public List<IGrouping<string, LogItem>> RetrieveGroupedLogs(string deviceUUID, DateTime? startTimeUtc, DateTime? endTimeUtc)
        {
            ManualResetEvent waitHandle = new ManualResetEvent(false);
            List<IGrouping<string, LogItem>> logsGroupedByLogName = null;

            LoadingOperation operation = new LoadingOperation(ApplicaStrings.PleaseWait, ApplicaStrings.Loading);
            this.LoadingService.ExecuteOperationAsync(operation, () =>
            {
                try
                {
                    var storedLogs = this.RetrieveStoredLogsForDeviceForPeriodAsync(deviceUUID, startTimeUtc, endTimeUtc).GetAwaiter().GetResult();
                    // An empty list returns early and leaves the result null; a null list makes
                    // GroupBy throw, and the catch absorbs it, so the result is also null.
                    if (storedLogs != null && storedLogs.Count() <= 0)
                        return;

                    logsGroupedByLogName = storedLogs.GroupBy(log => log.LogName).ToList();
                }
                catch (Exception ex)
                {
                    // ignored
                }
                finally
                {
                    // Signalled in finally so the wait below ends after early returns and
                    // exceptions too.
                    waitHandle.Set();
                }
            });

            waitHandle.WaitOne();
            return logsGroupedByLogName;
        }

        /// <summary>
        /// Asks for confirmation, then deletes every registry entry whose key starts with DataLog-
        /// and clears the logs database. This runs through TaskUtils.DoAction, so the caller does
        /// not wait for the dialog.
        /// </summary>
        public void ClearDataLogs()
        {
            TaskUtils.DoAction(() => 
            {
                DialogResult dialogResult = IoC.Instance.Resolve<IDialogService>().ShowMessage(new DialogMessageSettings(ApplicaStrings.LogFeatureLogsWillBeDeletedDescription, ApplicaStrings.LogFeatureLogsWillBeDeletedQuestion, DialogMessageType.Question, DialogButton.YesNo));
                if (dialogResult != DialogResult.Yes)
                    return;

                List<string> dataLogKeys = RegistryService.GetKeys().Where(k => k.StartsWith("DataLog-")).ToList();
                RegistryService.RemoveMultiple(dataLogKeys);

                IoC.Instance.Resolve<ILogsDbService>().CleanDBAsync();

                IoC.Instance.Resolve<IDialogService>().ShowMessageAsync(new DialogMessageSettings(ApplicaStrings.OperationComplete, DialogMessageType.Question, DialogButton.OK), 2000);
            }, "ClearDataLogs");
        }

        /// <summary>
        /// Lists the alarms whose associated parameter currently reads true, sorted by alarm name.
        /// </summary>
        public List<AlarmInfoModel> LoadAlarmsDataActive()
        {
            List<AlarmInfoModel> alarmsInfo = new List<AlarmInfoModel>();

            // Process alarms
            var allParamNameCode = GetAlarmsParameterAssociationList(); // <ParamName, ParamCode>
            foreach (var param in allParamNameCode)
            {
                // An alarm counts as active only when its parameter has a value and that value's
                // BOOL view is true; parameters with no value are skipped.
                var value = param.ParamName.ValueUnion;
                if (value.HasValue && value.Value.BOOL)
                {
                    // The alarm code falls back to "0" when no code parameter is linked, and the
                    // name falls back to the code's value when the parameter has no name.
                    alarmsInfo.Add(new AlarmInfoModel()
                    {
                        AlarmCode = param.ParamCode?.Value ?? 0.ToString(),
                        AlarmName = param.ParamName.Name ?? param.ParamCode.Value,
                        Description = param.ParamName.Description ?? string.Empty,
                        IsActive = true,
                        DateTimeEnd = null
                    });
                }
            }

            return alarmsInfo.OrderBy(a => a.AlarmName).ToList();
        }
    }
}
