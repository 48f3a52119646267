/*
 * Builds alarm and data-log export files from logs stored for the connected device and hands them
 * on by local save, e-mail or the share dialog. It also packs the active and history alarm CSVs,
 * the per-log CSVs and a device-info CSV (optionally with the phone's position) into one zip file.
 * It also rebuilds the cloud active-alarm list from legacy alarm history, and folds one code's
 * alarms into an alarm list. Alarm entries are added or updated through
 * FindIfExistingOnListAndUpdateIt, fed in timestamp order.
 */
using ICSharpCode.SharpZipLib.Zip;
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.Services.Contracts;
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using ObvaVex.Commissioning.Mobile.Utils;
using ObvaVex.Commissioning.Mobile.ViewModels.DataModel;
using ObvaVex.Commissioning.Services;
using ObvaVex.Commissioning.Utils;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Components.Services;
using ObvaVex.Compression;
using ObvaVex.Services;
using ObvaVex.Targeting;
using ObvaVex.Utils;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;


namespace ObvaVex.Commissioning.Mobile.Services
{

    public partial class MobileWorkspace : WorkspaceDesignerViewModel
    {
        #region Export Methods

        /// <summary>
        /// Writes one xlsx per log name, keeps only files that really exist, and then acts on them
        /// according to exportType; any other export type returns after the files are written.
        /// </summary>
        public override void ExportAlarmLogs(ExportType exportType, string receiverMails)
        {
            DateTime date = DateTime.Now;
            // The shared prefix uses one timestamp taken at the start, so every workbook from one
            // call shares the same prefix.
            string partialFilePath = ApplicationUtils.RemoveInvalidCharacters(PathUtils.Combine(PersonalPaths.ReportsFolder, 
                $"{BleDeviceName} - {TargetOemInfo.OV_MachineCode ?? "OEM NAME"} - {Workspace.Info?.Version} - {date.ToString(DateUtils.DateTimeFormat)}"));
            string deviceName = BleDeviceName;
            VisualizationType visualizationType = CurrentVisualizationType;

            // Blocks until the stored logs for the device's serial number are loaded; a null
            // result writes no workbook and leaves the attachment list empty.
            List<LogItem> logsToExport = RetrieveStoredLogsForDeviceAsync(DeviceInfo?.SerialNumber)?.GetAwaiter().GetResult();
            List<string> attachments = new List<string>();
            logsToExport?.GroupBy(l => l.LogName)?.ForEach(group =>
            {
                try
                {
                    // In live visualization every group gets the live-trend label instead of its
                    // log name, and colons in the per-file timestamp become dots.
                    string filePath = $"{partialFilePath} - {deviceName} - {(visualizationType == VisualizationType.LIVE ? RendarelStrings.LogFeatureLiveTrend : group.Key)} - {ApplicationUtils.RemoveInvalidCharacters(DateTime.Now.ToString(DateUtils.DateTimeFormat)).Replace(":", ".")}.xlsx";

                    // Rows are one per distinct timestamp, in ascending time order, with that
                    // timestamp's values sorted by variable name so the columns line up.
                    List<LogsForTimestamp> dataModel = group
                        .GroupBy(log => log.Date)
                        .OrderBy(timeStampGroup => timeStampGroup.Key)
                        .Select(timestampGroup =>
                            new LogsForTimestamp
                            {
                                AssociatedLogs = timestampGroup.OrderBy(log => log.VarName).ToList(),
                                TimestampString = timestampGroup.FirstOrDefault()?.TimeStampString
                            })
                        .ToList();

                    // Column headers come only from the first timestamp's variables. For example,
                    // description "Temperature" with symbol "°C" gives "Temperature [°C]", and a
                    // blank symbol leaves just the description. A repeated variable name makes
                    // ToDictionary throw, which lands in the catch below.
                    Dictionary<string, string> uomSymbols = dataModel.FirstOrDefault()?.AssociatedLogs?
                        .Select(l => (Name: l.VarName, UomSymbol: l.ISAI_UoM.HasValue ? ISAIConversionService.GetConvertedSymbol(l.ISAI_UoM) : BaseDataPresentationItem.ConversionService.GetSymbol(l.UoM), Description: ActiveLanguage.GetValue(l.VarName)))
                        .ToDictionary(l => l.Name, l => string.IsNullOrWhiteSpace(l.UomSymbol) ? l.Description : $"{l.Description} [{l.UomSymbol}]");

                    ExcelUtils.WriteTwoWayTable(filePath, dataModel, uomSymbols);
                    attachments.Add(filePath);
                }
                catch
                {
                    // A failure on one log group shows an error dialog and skips that group; the
                    // other groups are still exported.
                    IoC.Instance.Resolve<IDialogService>().ShowMessage(new DialogMessageSettings(RendarelStrings.Error, DialogMessageType.OK));
                }
            });

            // Drops any path whose workbook was not actually written.
            attachments = attachments.Where(filePath => File.Exists(filePath)).ToList();


            switch (exportType)
            {
                default: return;
                case ExportType.SaveLocally:
                    string dstDir = PathUtils.Combine(CommissioningConstants.RendareltionDataDir, "Log Exports");
                    Directory.CreateDirectory(dstDir);
                    // All stops at the first failed copy, so later files are not copied once one
                    // copy has failed.
                    if (attachments.Select(filePath => FileUtils.CopySafe(filePath, PathUtils.Combine(dstDir, Path.GetFileName(filePath)), overwriteIfExists: true)).All(r => r))
                    {
                        // Trims the shown path to start at "/Android/". For example,
                        // "/storage/emulated/0/Android/data/app/Log Exports" is shown as
                        // "/Android/data/app/Log Exports". When the marker is missing, the full
                        // path is kept.
                        int index = dstDir.IndexOf("/Android/");
                        dstDir = dstDir.Substring(index >= 0 ? index : 0);
                        // Android path positioning
                        IoC.Instance.Resolve<IDialogService>().ShowMessage(new DialogMessageSettings(string.Format(RendarelStrings.ExportFileCanBeFoundAt, dstDir), RendarelStrings.OperationComplete));
                    }
                    else
                        IoC.Instance.Resolve<IDialogService>().ShowMessageAsync(new DialogMessageSettings(RendarelStrings.SavingFailed, DialogMessageType.OK), 2000);
                    break;
                case ExportType.SendEmail:
                    string machineCode = TargetOemInfo.OV_MachineCode;
                    string version = Workspace.Info?.Version;
                    string subject = $"{RendarelStrings.DataExportMailSubject} {deviceName} [{machineCode} v{version}]";
                    // Receivers are split on commas as given. A null receiverMails passes null.
                    SendAttachmentsViaMail(subject, attachments, receiverMails?.Split(','));
                    break;
                // Only the first attachment is shared, which is null when no workbook was written.
                case ExportType.ShareWith:
                    (IoC.Instance.Resolve<IDialogService>() as MobileDialogService).SaveFile(attachments.FirstOrDefault());
                    break;
            }
        }

        public override void ExportLogsAndInfoCSV()
        {
            string zipFilePath = null;
            // All the work runs on a background task, so the caller returns at once. The error
            // dialog comes only from the faulted continuation.
            Task.Run(async () =>
            {
                string date = ApplicationUtils.RemoveInvalidCharacters(DateTime.Now.ToString(DateUtils.DateTimeFormat));
                List<string> results = new List<string>();
                string deviceName = string.IsNullOrEmpty(BleDeviceName) ? "no_name" : BleDeviceName;

                string fileName = $"{deviceName}_{TargetOemInfo.OV_MachineCode}_{Workspace.Info.Version}_active_alarms_log_{date}.csv";
                // The active-alarm CSV is made only when some workspace parameter carries the
                // alarms-log attribute.
                if (Workspace.Parameters.Any((Parameter p) => p.HasAttribute(ParameterAttributes.AlarmsLog)))
                    results.Add(CreateAlarmsCSV(LoadAlarmsDataActive(), fileName, false));

                fileName = $"{deviceName}_{TargetOemInfo.OV_MachineCode}_{Workspace.Info.Version}_history_alarms_log_{date}.csv";
                // History alarms are exported only for these four device types.
                if (ConnectedDeviceType == DeviceType.TR3x700 || ConnectedDeviceType == DeviceType.TR30GW ||
                    ConnectedDeviceType == DeviceType.TR3x500 || ConnectedDeviceType == DeviceType.TR3x300)
                    results.Add(CreateAlarmsCSV(LoadAlarmsDataHistory(), fileName, true));

                LoadingOperation loadingOperation = new LoadingOperation(null, null, 1000, -1);
                // Logs are first read from the device so that the stored-log lookup below includes
                // them. Each log-name group is then written by ExportLogGroupToCsv, which adds its
                // output to results.
                RetrieveLogsFromDevice(loadingOperation, true);
                List<LogItem> storedLogs = RetrieveStoredLogsForDeviceAsync(DeviceInfo?.SerialNumber).GetAwaiter().GetResult();
                storedLogs?.GroupBy(s => s.LogName).ForEach(group => ExportLogGroupToCsv(group, deviceName, date, results));

                fileName = $"{deviceName}_{TargetOemInfo.OV_MachineCode}_{Workspace.Info.Version}_device_info_{date}.csv";
                ObservableCollection<InfoViewModel.InfoAdapter> deviceInfos = new InfoViewModel().DeviceInfos;

                // The yes/no answer on sharing the position is cached in the registry, so the user
                // is asked only on the first export that finds no stored answer.
                IoC.Instance.Resolve<IRegistryService>().TryGetValue<bool?>("CachedExportPositionAnswer.2", out bool? sharePosition, null);
                if (!sharePosition.HasValue)
                {
                    sharePosition = IoC.Instance.Resolve<IDialogService>().ShowMessage(new DialogMessageSettings(RendarelStrings.SharePosition, null, DialogMessageType.YESNO, DialogButton.OK)) == DialogResult.Y;
                    IoC.Instance.Resolve<IRegistryService>().TrySetValue<bool>("CachedExportPositionAnswer.2", sharePosition.Value);
                }

                if (sharePosition.HasValue && sharePosition.Value)
                {
                    // Permission is checked, requested if missing, and checked again; the position
                    // is added only when the second check reports it granted.
                    if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.LocationWhenInUse) != PermissionStatus.Granted)
                        await CrossPermissions.Current.RequestPermissionsAsync(Permission.LocationWhenInUse);

                    if (await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.LocationWhenInUse) == PermissionStatus.Granted)
                    {
                        GeolocationPosition position = await IoC.Instance.Resolve<IGeolocationService>().TryGetPositionAsync(5000);
                        // The position is stored as latitude and longitude joined by "|".
                        string positionText = position.Latitude.ToString() + "|" + position.Longitude.ToString();
                        deviceInfos.Add(new InfoViewModel.InfoAdapter(RendarelStrings.Position, positionText, null));
                    }
                }

                results.Add(CreateInfoCSV(deviceInfos, fileName));
                // Empty paths and files that were not created are dropped before zipping.
                results = results.Where(r => !string.IsNullOrWhiteSpace(r) && File.Exists(r)).ToList();

                zipFilePath = PathUtils.Combine(PersonalPaths.ReportsFolder, $"{deviceName}_{TargetOemInfo.OV_MachineCode}_{Workspace.Info.Version}_{date}.zip");
                // Finish writes the zip's closing entries; disposing the stream at the end of the
                // using block also closes the file.
                using (ZipOutputStream zipOutputStream = new ZipOutputStream(File.Create(zipFilePath)))
                {
                    foreach (string filePath in results)
                        ZipUtils.CompressFile(zipOutputStream, filePath);
                    zipOutputStream.Finish();
                    zipOutputStream.Close();
                }
                // The separate CSVs are deleted once they are in the zip, so only the zip stays in
                // the reports folder.
                results.ForEach(f => FileUtils.DeleteSafe(f));
                (IoC.Instance.Resolve<IDialogService>() as MobileDialogService).SaveFile(zipFilePath);
            }).ContinueWith(t =>
            {
                // Reading Exception marks the task's error as observed, so it is not reported
                // later as unobserved.
                _ = t.Exception;
                IoC.Instance.Resolve<IDialogService>().ShowMessage(new DialogMessageSettings(RendarelStrings.Error, DialogMessageType.OK));
            }, TaskContinuationOptions.OnlyOnFaulted);
        }

        public override void LoadActiveAlarmsCloud()
        {
            // The whole rebuild runs under SLock, so only one thread at a time fills the list and
            // passes it to ActiveCloudAlarmsInfo.
            lock (SLock)
            {
                List<AlarmInfoModel> reuslt = new List<AlarmInfoModel>();
                IEnumerable<IGrouping<uint, ObvaVex.Targeting.DataLogs.AlarmDataLog.AlarmData>> alarms = RetrieveLegacyAlarmsHistory(new LoadingOperation(null, null, 1000, -1))?.Datas.GroupBy(a => a.ID);
                alarms?.ForEach(delegate (IGrouping<uint, ObvaVex.Targeting.DataLogs.AlarmDataLog.AlarmData> codeGroup)
                {
                    // Events for one ID are sorted by timestamp, with ties broken by event type,
                    // so they reach the update call in time order.
                    List<ObvaVex.Targeting.DataLogs.AlarmDataLog.AlarmData> list = (from alarm in codeGroup
                                                                                      orderby alarm.TimeStamp, alarm.EventType
                                                                                      select alarm).ToList();
                    list.ForEach(delegate (ObvaVex.Targeting.DataLogs.AlarmDataLog.AlarmData Alarm)
                    {
                        // Event type 0 becomes Active and any other value becomes NotAcknowledged.
                        // The timestamp is turned into local time, and the name is the translated
                        // LegacyAlarmsName entry, or empty when the ID has none.
                        FindIfExistingOnListAndUpdateIt(reuslt, (Alarm.EventType == 0U) ? AlarmStatus.Active : AlarmStatus.NotAcknowledged, Alarm.TimeStamp.ToLocalTime(), Alarm.ID.ToString(), string.Empty, LegacyAlarmsName.TryGetValue(Alarm.ID.ToString(), out string text) ? ActiveLanguage.GetValue(text) : string.Empty);
                    });
                });
                ActiveCloudAlarmsInfo(reuslt);
            }
        }

        /// <summary>
        /// Folds every alarm of one code into reuslt through FindIfExistingOnListAndUpdateIt, in
        /// timestamp order.
        /// </summary>
        private void UpdateActiveAlarmsForCodeGroup(List<AlarmInfoModel> reuslt, List<ParamNameCode> associations, IGrouping<string, Alarm> codeGroup)
        {
            // The association is matched on the parameter code's value equal to the group's code.
            ParamNameCode paramNameCode = associations.Find(pnc => pnc.ParamCode.Value == codeGroup.Key);
            // Without a matching association, the code itself is used as the name. The description
            // falls back to the first alarm's code description, then to an empty string.
            string name = paramNameCode?.ParamName?.Name ?? codeGroup.Key;
            string description = paramNameCode?.ParamName?.Description ?? codeGroup.First().Code.Description ?? string.Empty;
            codeGroup.OrderBy(a => a.TimeStamp.Value).ToList().ForEach(alarm =>
            {
                // The stored integer status is cast directly to AlarmStatus.
                FindIfExistingOnListAndUpdateIt(reuslt, (AlarmStatus)alarm.Status.ValueUnion.Value.INT, alarm.TimeStamp.ValueUnion?.DATE, codeGroup.Key, name, description);
            });
        }

        #endregion
    }
}
