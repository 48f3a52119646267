/*
 * Builds commissioning data from a 2CF memory layout file, and loads, lists, saves and deletes
 * local configuration files with the .stconfiguration and .stclone extensions. It also saves clone
 * and cloud configurations, checks versions before cloning, tracks alarm start and end times, and
 * reacts to lost connections, NFC completions and Modbus writes. Most methods share the Workspace,
 * ActiveConfiguration and DialogService members. The save paths end in SaveLocalConfiguration,
 * which turns a failure into a null path that callers report as a failed save. Connection-loss
 * handlers and 2CF load failures start Close(true) without awaiting it, so the calling method
 * returns while the close is still running.
 */
using File2CFHelper.HighLevel;
using File2CFHelper.HighLevel.CF;

using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Views;

using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Commissioning.Mobile.Legacy;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.Services.Contracts;
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using ObvaVex.Commissioning.Mobile.ViewModels.DataModel;
using ObvaVex.Commissioning.Resources;
using ObvaVex.Commissioning.Utils;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Components;
using ObvaVex.Components.Resources;
using ObvaVex.Components.Services;
using ObvaVex.Modbus.IO;
using ObvaVex.Targeting;
using ObvaVex.Utils;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;

using Xamarin.Essentials;
using TimersTimer = System.Timers.Timer;
using Configuration = ObvaVex.Commissioning.BusinessModels.Configuration;

namespace ObvaVex.Commissioning.Mobile.Services
{
    public partial class MobileWorkspace : WorkspaceDesignerViewModel
    {
        #region Variables

        /// <summary>
        /// Static, so the value is shared by every MobileWorkspace instance, and assigning it
        /// changes the factory for all of them.
        /// </summary>
        public static Func<BaseMobileNavigableViewModel> LandingViewModelFactory { get; set; } = MasterPageViewModel.ConnectPageViewModelFactory;

        #endregion

        #region Private Methods

        /// <summary>
        /// Loads the commissioning information from the 2CF file.
        /// </summary>
        /// <param name="file2cf">The file2cf.</param>
        /// <returns></returns>
        private CommissioningInfo LoadCommissioningInfoFrom2CF(string file2cf, Modbus.ApplicaOptionalSection applicaOptionalSection, Modbus.PcoOptionalSection pcoOptionalSection)
        {
            // Parses the whole 2CF file before any check, so a file that cannot be read fails
            // here, before the layout lookup.
            File2CF file2CF = new File2CF();
            file2CF.Load(file2cf);

            // The layout ID read from the device's optional section must be a key of the file's
            // supervisor ports. The log line and the dialog only appear when verbose mode is on,
            // but the close and the null return happen in every case.
            if (!file2CF.SVPorts.ContainsKey(applicaOptionalSection.LayoutID)) {
                if (IsVerboseEnabled)
                {
                    DebugLogsUtils.WriteLine(string.Format("[{0}] {1}:Layout Id not found on 2CF", DateTime.UtcNow, CommissioningStrings.Error));

                    DialogService.ShowMessage(new DialogMessageSettings("Layout Id not found on 2CF", CommissioningStrings.Error, DialogMessageType.Error, DialogButton.OK));
                }

                // The close is started and not awaited, so callers get null at once while the
                // workspace is still shutting down.
                this.Close(true).ConfigureAwait(false);
                return null;
            }

            SupervisorPort master = file2CF.SVPorts[applicaOptionalSection.LayoutID];

            // Each layout CRC byte is formatted as two uppercase hex digits and the results are
            // joined, then compared to the port's CRC without regard to case. For example, the
            // bytes {0x1A, 0x0F} become "1A0F", which matches a stored "1a0f".
            if (!string.Equals(master.Crc, string.Join("", applicaOptionalSection.LayoutCRC.Select(b => string.Format("{0:X2}", b))), StringComparison.InvariantCultureIgnoreCase))
            {
                if (IsVerboseEnabled)
                {
                    DebugLogsUtils.WriteLine(string.Format("[{0}] {1}:{2}", DateTime.UtcNow, CommissioningStrings.Error, ApplicaStrings.MemoryLayoutMismatch));

                    DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.MemoryLayoutMismatch, DialogMessageType.Critical, DialogButton.OK));
                }

                this.Close(true).ConfigureAwait(false);
                return null;
            }

            // Produces a single layout named "Parameters" with one entry per supervisor variable,
            // converted with the device's protocol kind and supervisor extension. The flat
            // Parameters list is built from the same variables. Layout entries are null for
            // variable types that ConvertData does not handle.
            CommissioningInfo info = new CommissioningInfo()
            {
                Info = new ApplicationInfo() { Name = file2CF.Device.HWType, Version = file2CF.Device.FWVer },
                Layouts = new CommissioningLayoutInfo[] {
                    new CommissioningLayoutInfo {
                        Name = "Parameters",
                        Type = CommissioningLayoutType.Single,
                        Parameters = master.Variables.Select(p => ConvertData(p.Value, pcoOptionalSection.ProtocolKind, pcoOptionalSection.SupervisorExtension)).ToArray()
                    }
                },
                Parameters = master.Variables.Select(p => ToParameterInfo(p.Value)).ToArray()
            };

            return info;
        }

        /// <summary>
        /// Determines whether the parameter matches the search text by name, description or tag.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns></returns>
        private bool ShowParameter(Parameter parameter)
        {
            // Each check is an ordinal, case-insensitive substring test. An empty SearchText gives
            // index 0 for the name, so every parameter matches.
            if (parameter.Name.IndexOf(SearchText, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return true;
            }

            // A missing or blank description is skipped instead of searched.
            if (!string.IsNullOrWhiteSpace(parameter.Description) && parameter.Description.IndexOf(SearchText, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return true;
            }

            // A single matching tag name is enough to show the parameter.
            if (parameter.Tags.Any(tag => tag.Name.IndexOf(SearchText, StringComparison.OrdinalIgnoreCase) >= 0))
            {
                return true;
            }

            return false;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Opens a mail draft with the given attachments.
        /// </summary>
        public void SendAttachmentsViaMail(string subject, IEnumerable<string> attachments, string[] to = null, string[] cc = null, string[] bcc = null)
        {
            // Nothing is opened when attachments is null or empty. Null subject and recipient
            // lists are replaced by an empty string and empty arrays before the mail sender is
            // called.
            if (attachments != null && attachments.Count() > 0)
            {
                IoC.Instance.Resolve<IMailSender>().ShowDraft(subject ?? String.Empty, String.Empty, false, to ?? new string[0], cc ?? new string[0], bcc ?? new string[0], attachments);
            }
        }

        /// <summary>
        /// Loads the configuration from the specified file.
        /// </summary>
        /// <param name="configurationFilePath">The configuration file path.</param>
        /// <returns></returns>
        public Configuration LoadConfiguration(string configurationFilePath)
        {
            // When the secured load gives null, the method returns null instead of an empty
            // configuration, so callers must check for it.
            ConfigurationData data = SecuredData<ConfigurationData>.Load(configurationFilePath);

            if (data != null)
            {
                Configuration configuration = new Configuration(data, Workspace);

                return configuration;
            }

            return null;
        }

        /// <summary>
        /// Gets all configurations path found on the configuration folder and subfolders.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<string> GetAllConfigurations()
        {
            // Searches the shared configurations folder plus every direct subfolder of the
            // personal product path, each one recursively. Within each folder, configuration files
            // are listed before clone files. Folders that do not exist are skipped, so the result
            // may be empty but is never null.
            List<string> files = new List<string>();
            List<string> folders = new List<string>();

            if (Directory.Exists(Paths.ConfigurationsFolder))
            {
                folders.Add(Paths.ConfigurationsFolder);
            }

            if (Directory.Exists(PersonalPaths.ProductPath))
            {
                // Only the subdirectories of ProductPath are added, so files that sit directly in
                // ProductPath are not searched.
                folders.AddRange(Directory.GetDirectories(PersonalPaths.ProductPath));
            }

            foreach (string folder in folders)
            {
                List<string> subFiles = new List<string>();

                subFiles.AddRange(Directory.GetFiles(folder, "*.stconfiguration", SearchOption.AllDirectories));
                subFiles.AddRange(Directory.GetFiles(folder, "*.stclone", SearchOption.AllDirectories));

                files.AddRange(subFiles);
            }

            return files;
        }

        /// <summary>
        /// Saves the configuration locally.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <returns></returns>
        public string SaveLocalConfiguration(Configuration configuration)
        {
            // Null and the NoConfiguration sentinel are both refused with a null result, the same
            // value used for a failed write.
            if (configuration == null || configuration == NoConfiguration)
            {
                return null;
            }

            // The file name is the configuration name plus an extension chosen by type. Clone
            // gives .stclone and every other type, cloud included, gives .stconfiguration. For
            // example, a clone named "Pump1" is written to Pump1.stclone in the personal
            // configurations folder.
            string localConfigurationFilePath = PathUtils.Combine(PersonalPaths.ConfigurationsFolder, configuration.Name + (configuration.Type == ConfigurationType.Clone ? ".stclone" : ".stconfiguration"));

            if (!Directory.Exists(PersonalPaths.ConfigurationsFolder))
            {
                Directory.CreateDirectory(PersonalPaths.ConfigurationsFolder);
            }

            // The export runs outside the try block, so exceptions it throws reach the caller
            // instead of becoming a null result.
            ConfigurationData configurationData = Workspace.ExportConfiguration(configuration);

            try
            {
                configurationData.Save(localConfigurationFilePath, true);
            }
            catch
            {
                // Any exception from writing the file is turned into null, which callers treat as
                // a failed save.
                return null;
            }

            return localConfigurationFilePath;
        }

        /// <summary>
        /// Saves the cloud configuration request.
        /// </summary>
        /// <param name="configurationName">Name of the configuration.</param>
        public void SaveCloudConfigurationRequest(string configurationName)
        {
            // Checks for the .stconfiguration name because cloud configurations are saved with
            // that extension by SaveLocalConfiguration.
            string localConfigurationFilePath = configurationName + ".stconfiguration";
            if (File.Exists(PathUtils.Combine(PersonalPaths.ConfigurationsFolder, localConfigurationFilePath)))
            {
                DialogResult result = DialogService.ShowMessage(new DialogMessageSettings(string.Format(ObvaVex.Commissioning.Mobile.Resources.ApplicaStrings.LocalConfigurationAlreadyExist, CommissioningStrings.Configuration.ToLower(), configurationName)
                                                                                          + Environment.NewLine + ObvaVex.Commissioning.Mobile.Resources.ApplicaStrings.ReplaceRequest,
                                                                                          null,
                                                                                          DialogMessageType.Question,
                                                                                          DialogButton.YesNo));
                // Answering No leaves the existing file untouched and nothing is saved.
                if (result == DialogResult.No)
                {
                    return;
                }
            }
            LoadingOperation operation = new LoadingOperation(ApplicaStrings.PleaseWait, ApplicaStrings.Saving);

            LoadingService.ExecuteOperationAsync(operation, () =>
            {
                // Starts from an empty cloud configuration with no Info, then fills it with the
                // active profile's current values before it is written.
                Configuration configuration = new Configuration(new ConfigurationData(configurationName) {
                    Type = ConfigurationType.Cloud,
                    Parameters = Enumerable.Empty<ParameterData>().ToArray(),
                    Info = null
                }, Workspace);
                CopyValuesToConfiguration(configuration, ActiveProfile.Parameters);

                string result = this.SaveLocalConfiguration(configuration);

                // An empty or null path from the save selects the failure text, and any path
                // selects the success text.
                DialogService.ShowMessageAsync(new DialogMessageSettings(string.IsNullOrWhiteSpace(result) ? ApplicaStrings.SavingFailed : ApplicaStrings.Saved, null, DialogMessageType.Information, DialogButton.OK), 2000);
            });
        }

        /// <summary>
        /// Saves the clone configuration.
        /// </summary>
        /// <param name="path">The path.</param>
        public void SaveCloneConfiguration(string path)
        {
            // The empty-value check comes first, so with zero parameters Any() is false and
            // control reaches the Length == 0 branch.
            ParameterData[] parameters = SaveCloneableParameters();

            // A single parameter with no value read aborts the clone, so a partial clone file is
            // never created.
            if (parameters.Where(p => string.IsNullOrEmpty(p.Value)).Any()) {
                DialogService.ShowMessage(new DialogMessageSettings(ObvaVex.Commissioning.Resources.CommissioningStrings.UnableToReadParametersRetry, ComponentsStrings.Error, DialogMessageType.Error, DialogButton.OK));
                return;
            } else if (parameters.Length == 0)
            {
                DebugLogsUtils.WriteLine(string.Format("[{0}] {1}:{2}", DateTime.UtcNow, CommissioningStrings.Error, CommissioningStrings.NoCloneableParametersFound));
                DialogService.ShowMessage(new DialogMessageSettings(CommissioningStrings.NoCloneableParametersFound, ComponentsStrings.Error, DialogMessageType.Error, DialogButton.OK));
                return;
            }

            // The steps that follow act on ActiveConfiguration as it stands after this call, so
            // the order of these three calls matters.
            AddConfiguration(path, parameters, null, ConfigurationType.Clone);

            // Runs before the save, so whatever it changes on ActiveConfiguration is part of the
            // exported file.
            UpdateClonedConfigurationBootAndFirmware(ActiveConfiguration);

            string result = this.SaveLocalConfiguration(ActiveConfiguration);

            // When ActiveConfiguration is the NoConfiguration sentinel, the save above returned
            // null without writing, and the method ends without showing any message.
            if (ActiveConfiguration == NoConfiguration)
            {
                return;
            }
            DialogService.ShowMessageAsync(new DialogMessageSettings(string.IsNullOrWhiteSpace(result) ? ApplicaStrings.SavingFailed : ApplicaStrings.Saved,
                                                                     null,
                                                                     DialogMessageType.Information,
                                                                     DialogButton.OK), 2000);
        }

        /// <summary>
        /// Deletes the configuration.
        /// </summary>
        /// <param name="localConfigurationFilePath">The local configuration file path.</param>
        /// <returns></returns>
        public bool DeleteLocalConfiguration(string localConfigurationFilePath)
        {
            // File.Delete does not throw for a file that does not exist, so that case still
            // returns true. Invalid paths, or files that cannot be accessed, return false.
            try
            {
                File.Delete(localConfigurationFilePath);
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Raises the <see cref="E:ApplyingValue" /> event.
        /// </summary>
        /// <param name="e">The <see cref="ApplyingValueEventArgs"/> instance containing the event data.</param>
        private void ConfigurationManager_ApplyingValue(object sender, ConfigurationManager.ApplyingValueEventArgs e)
        {
            // The value is stored on the parameter before the watch is refreshed, so the watch
            // shows the newly applied value.
            e.Parameter.ValueUnion = e.ValueUnion;
            e.Parameter.UpdateWatchValue();
        }

        /// <summary>
        /// Finds if the alarm and update or add it.
        /// </summary>
        /// <param name="alarmList">The alarm list.</param>
        /// <param name="status">The status.</param>
        /// <param name="timestamp">The timestamp.</param>
        /// <param name="code">The code.</param>
        /// <param name="name">The name.</param>
        /// <param name="description">The description.</param>
        private void FindIfExistingOnListAndUpdateIt(List<AlarmInfoModel> alarmList, AlarmStatus status, DateTime? timestamp, string code, string name, string description)
        {
            // An Active status always appends a new entry, even when the same code is already
            // open. The entry is stored with IsActive false and no end time, which is exactly what
            // the closing search below looks for.
            if (status == AlarmStatus.Active)
            {
                alarmList.Add(new AlarmInfoModel()
                {
                    AlarmCode = code,
                    Description = description ?? string.Empty,
                    AlarmName = name,
                    IsActive = false,
                    DateTimeStart = timestamp
                });
            }
            else
            {
                // Closes the latest open entry for this code that started no later than the
                // timestamp, and a null timestamp counts as DateTime.MaxValue. For example, with
                // open entries for code A starting at 10:00 and 10:05, a 10:03 event skips the
                // 10:05 entry and closes the 10:00 one. If no entry qualifies, the event is
                // ignored.
                var lastAlarm = alarmList.LastOrDefault(ai => ai.AlarmCode == code && !ai.IsActive && ai.DateTimeEnd == null && ai.DateTimeStart != null && ai.DateTimeStart <= (timestamp ?? DateTime.MaxValue));
                if (lastAlarm != null)
                {
                    // A description already on the entry is kept. The incoming one is used only to
                    // fill a missing or empty description.
                    if (string.IsNullOrEmpty(lastAlarm.Description))
                    {
                        lastAlarm.Description = description ?? string.Empty;
                    }

                    // A null timestamp sets the end to null, so the entry stays open and can still
                    // be matched by a later event.
                    lastAlarm.DateTimeEnd = timestamp;
                }
            }
        }

        /// <summary>
        /// Create the list of the configured alarms and find the associated parameter.
        /// </summary>
        /// <returns></returns>
        private List<ParamNameCode> GetAlarmsParameterAssociationList()
        {
            // Pairs each alarm-owner parameter that has a watch with the parameter whose name
            // equals the Code of the active alarm sharing its name. ParamCode is null when no such
            // alarm or parameter exists. Each pairing scans both lists.
            return Workspace.Parameters.Where((p) =>
                p.HasAttribute(ParameterAttributes.AlarmAccessOwner) && p.Watch != null).Select((p) => new ParamNameCode()
                {
                    ParamName = p,
                    ParamCode = Workspace.Parameters.FirstOrDefault((param) => param.Name == Workspace.AlarmsActive.FirstOrDefault((a) => a.Name == p.Name)?.Code)
                }).ToList();
        }

        /// <summary>
        /// Raises the <see cref="E:ConnectionLost" /> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void LegacyMaster_OnConnectionLost(object sender, Modbus.ModbusManager.ModbusExceptionEventArgs e)
        {
            // Under the Modbus standard, a function code with the high bit set (128 or more) marks
            // an exception response. It is shown in hex, so an exception to function 3 appears as
            // 0x83.
            if (e.Response != null && e.Response.FunctionCode >= 128)
            {
                DebugLogsUtils.WriteLine(string.Format("[{0}] {1}:{2} 0x{3:X2}", DateTime.UtcNow, CommissioningStrings.Error, ApplicaStrings.ErrorModbusCode, e.Response.FunctionCode));
                DialogService.ShowMessage(new DialogMessageSettings(string.Format("{0} 0x{1:X2}", ApplicaStrings.ErrorModbusCode, e.Response.FunctionCode), DialogMessageType.Critical, DialogButton.OK));
            }
            
            // Shown after the optional Modbus error dialog, so both messages appear in turn before
            // the close starts.
            DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.ConnectionLost, DialogMessageType.Critical, DialogButton.OK));
            this.Close(true).ConfigureAwait(false);
        }

        /// <summary>
        /// Raises the <see cref="E:ConnectionLost" /> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void HttpManager_ConnectionLost(object sender, EventArgs eventArgs)
        {
            // Same handling as the Modbus master handler, but with no error code to report.
            DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.ConnectionLost, DialogMessageType.Critical, DialogButton.OK));
            this.Close(true).ConfigureAwait(false);
        }

        /// <summary>
        /// Occurs when master connection is lost.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void Master_OnConnectionLost(object sender, EventArgs e)
        {
            DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.ConnectionLost, DialogMessageType.Critical, DialogButton.OK));
            this.Close(true).ConfigureAwait(false);
        }

        /// <summary>
        /// Handles the NfcWriteCompleted event of the NfcService control.
        /// </summary>
        public void NfcService_NfcWriteCompleted(object sender, EventArgs e)
        {
            DialogService.ShowMessageAsync(new DialogMessageSettings(ObvaVex.Commissioning.Mobile.Resources.ApplicaStrings.WriteCompleted, null, DialogMessageType.Information, DialogButton.OK), 2000);
        }

        /// <summary>
        /// Handles the NfcReadDataCompleted event of the NfcService control.
        /// </summary>
        public void NfcService_NfcReadDataCompleted(object sender, byte[] e)
        {
            DialogService.ShowMessageAsync(new DialogMessageSettings(ObvaVex.Commissioning.Mobile.Resources.ApplicaStrings.ReadCompleted, null, DialogMessageType.Information, DialogButton.OK), 2000);
        }

        /// <summary>
        /// Updates the LastModbusWriteExecutedTime when a Modbus Write command is executed. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Transport_WriteExecuted(object sender, ModbusWriteEventArgs e)
        {
            // The timestamp is updated for every sender, so writes from other transports also
            // postpone the keep-alive probe.
            LastModbusWriteExecutedTime = DateTime.Now;

            int delay = 3000;

            if (sender is ModbusTransport)
            {
                if (IsKeepAliveActive)
                {
                    // Each write schedules its own check 3000 ms later, and the check only probes
                    // if no later write has moved the timestamp. For example, with writes at 0 s
                    // and 1 s, the first check at 3 s sees 2 s elapsed and does nothing, while the
                    // second check at 4 s sees 3 s and sends the request.
                    TaskUtils.DoActionDelayed(delay, () =>
                    {
                        if ((DateTime.Now - LastModbusWriteExecutedTime).TotalMilliseconds >= delay)
                        {
                            // Sends the report-slave-ID request to the slave address of the write
                            // that scheduled this check. If LegacyManager is null, nothing is
                            // sent.
                            LegacyManager?.GetReportSlaveID(e.Message.SlaveAddress);
                        }
                    },
                    nameof(Transport_WriteExecuted));
                }
            }
        }

        #endregion

        /// <summary>
        /// Compares the configuration Firmware/Bootloader with the actual target Firmware/Bootloader and 
        /// asks the user to cancel or proceed with the cloning.
        /// </summary>
        /// <param name="configuration">Configuration to be cloned.</param>
        /// <returns>true if the configuration Firmware/Bootloader and actual Firmware/Bootloader match.</returns>
        private async Task<bool> MatchApp(ObvaVex.Commissioning.BusinessModels.Configuration configuration)
        {
            List<string> strTarget = new List<string>();
            List<string> strCfg = new List<string>();
            // Legacy targets compare only the application version, so a mismatch adds one line per
            // side.
            if (LegacyTarget)
            {
                if (!ConfigurationManager.MatchApp(configuration.Info, ApplicationInfo))
                {
                    strTarget.Add(ApplicationInfo.Version);
                    strCfg.Add(configuration.Info.Version);
                }
            }
            else if (IsConnectionAlive && ConfigurationManager.NeedBinaryDownload(configuration.Info, ApplicationInfo, DeviceInfo))
            {
                strTarget.AddRange(new List<string> {
                    ApplicaStrings.Bootloader + ": " + DeviceInfo.BootloaderVersion,
                    ApplicaStrings.FirmwareA + ": " + DeviceInfo.FirmwareVersion,
                    ApplicaStrings.FirmwareB + ": " + ApplicationInfo.Version
                });
                strCfg.AddRange(new List<string> {
                    ApplicaStrings.Bootloader + ": " + configuration.Info.BootloaderVersion,
                    ApplicaStrings.FirmwareA + ": " + configuration.Info.FirmwareVersion,
                    ApplicaStrings.FirmwareB + ": " + configuration.Info.Version
                });
            }

            // Any listed difference shows a before/after popup with only an OK button, awaits it,
            // and returns false whatever the user does.
            if (strTarget.Count > 0)
            {
                await IoC.Instance.Resolve<IPopupService>().ConfirmChanges(ApplicaStrings.CloneMismatchingVersion, ApplicaStrings.Before, ApplicaStrings.After, strTarget, strCfg, DialogButton.OK);
                return false;
            }
            
            return true;
        }

        #region Static methods

        internal static byte[] hexStringToByteArray(string hex)
        {
            // Reads the string two hex digits at a time from the start, then reverses the bytes,
            // so the last pair becomes the first byte. For example, "0A1B2C" gives {0x2C, 0x1B,
            // 0x0A}. An odd length throws from Substring, and a non-hex digit throws from
            // Convert.ToByte.
            return Enumerable.Range(0, hex.Length)
                             .Where(x => x % 2 == 0)
                             .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                             .Reverse()
                             .ToArray();
        }

        /// <summary>
        /// Converts the data from the memory layout file to the data format used by the commissioning library.
        /// </summary>
        /// <param name="variable">The variable.</param>
        /// <param name="protocolNumber">The protocol number.</param>
        /// <param name="bmsExtension">The BMS extension.</param>
        /// <returns></returns>
        internal static ParameterLayoutInfo ConvertData(SVVariable variable, byte protocolNumber, byte bmsExtension)
        {
            ParameterLayoutInfo param = new ParameterLayoutInfo();

            param.Name = variable.Name;
            // The variable index becomes the base offset. For U32 variables, the protocol switch
            // below may add to it.
            param.Offset = (uint)variable.Index;

            switch (variable.Type)
            {
                // Bit-sized and BCD types share the same kind and keep the variable's bit
                // position.
                case SVVarType.U1:
                case SVVarType.BCD:
                    param.Kind = 1;
                    param.Bit = (uint)variable.BitPosition;
                    break;
                case SVVarType.U16:
                    param.Kind = 3;
                    param.Factor = 0.1f;
                    param.Increment = 0;
                    // The dimension is divided by 16 and rounded up. For example, 20 gives 1 + 1 =
                    // 2, and 32 gives exactly 2.
                    param.Dimension = variable.Dimension / 16 + (variable.Dimension % 16 == 0 ? 0 : 1);
                    break;
                // Shares the kind and dimension rule of U16 but leaves Factor and Increment at
                // their defaults. Only the offset depends on the protocol and extension.
                case SVVarType.U32:
                    param.Kind = 3;
                    param.Dimension = variable.Dimension / 16 + (variable.Dimension % 16 == 0 ? 0 : 1);
                    // Protocol and extension pairs not listed here leave the offset at the
                    // variable index.
                    switch (protocolNumber)
                    {
                        case 0x03:
                        case 0x05:
                            switch (bmsExtension)
                            {
                                case 0x00:
                                    param.Offset += 0x80;
                                    break;
                                case 0x01:
                                    param.Offset += 0xD0;
                                    break;
                                default:
                                    break;
                            }
                            break;
                        // These two protocols add 5001 whatever the extension is. For example,
                        // index 10 gives offset 5011.
                        case 0x1E:
                        case 0x32:
                            param.Offset += 5001;
                            break;
                        // Here the extension picks the shift: 0x00 adds 0x80 as protocols 0x03 and
                        // 0x05 do, and 0x01 adds 5001 instead of 0xD0.
                        case 0x21:
                            switch (bmsExtension)
                            {
                                case 0x00:
                                    param.Offset += 0x80;
                                    break;
                                case 0x01:
                                    param.Offset += 5001;
                                    break;
                                default:
                                    break;
                            }
                            break;
                        default:
                            break;
                    }
                    break;
                // Every other variable type produces null. LoadCommissioningInfoFrom2CF places
                // that null in its layout array as it is.
                default:
                    return null;
            }

            return param;
        }

        #endregion
    }
}
