/*
 * Loads the commissioning workspace for a device connected over Modbus. It reads identity and OEM
 * data from the slave ID response, sets the product paths, and gets commissioning info from the
 * device or from local files. It then merges languages and profiles, opens the workspace, attaches
 * a Modbus watch to each parameter, and starts monitoring. At each failure point it logs, shows a
 * dialog and closes the workspace. Several connection checks sit between the long steps so a lost
 * link stops the load early.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Pribero.Compiler;
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Commissioning.Mobile.Modbus;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Resources;
using ObvaVex.Commissioning.Utils;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Communication;
using ObvaVex.Communication.CommMasterTypes;
using ObvaVex.Components;
using ObvaVex.Components.Services;
using ObvaVex.InternalErrors;
using ObvaVex.Targeting;
using ObvaVex.Utils;
using ObvaVex.Targeting.BusinessModels;
using Newtonsoft.Json;
using File2CFHelper.HighLevel;

namespace ObvaVex.Commissioning.Mobile.Services
{
    public partial class MobileWorkspace : WorkspaceDesignerViewModel
    {
        #region Load

        /// <summary>
        /// Runs one load pass with progress reported through e.Value. Each failure path follows the
        /// same order: log, dialog, Close(true), then return, so no later step runs on partial
        /// data. e.Value is read without a null check from the progress step onward, so callers
        /// must supply it.
        /// </summary>
        protected override void Workspace_Load(object sender, EventArgs<ControlProgressWorkspace> e)
        {
            try
            {
                // In boot mode none of the workspace steps run and control goes to UpdateFirmware
                // alone; the finally block still detaches the connection handler.
                if (LegacyManager.IsInBootMode)
                {
                    UpdateFirmware();
                    return;
                }

                // Activate Keep Alive
                IsKeepAliveActive = true;

                // This handler stays attached for the whole load and is detached just before
                // monitoring starts. Write traffic during loading therefore reaches
                // Transport_WriteExecuted, and the monitoring traffic that follows does not.
                LegacyManager.ModbusMaster.Transport.WriteExecuted += Transport_WriteExecuted;

                // Reset CurrentSerialNumber
                CurrentSerialNumber = 0;

                // Reset DeviceInfo
                DeviceInfo = new DeviceInfoData
                {
                    FirmwareVersion = string.Empty,
                    BootloaderVersion = string.Empty
                };

                // This is only the first version value; an Applica section or the device
                // commissioning info may replace it later. For example, HWCode 3, MachineType 12
                // and FWRelease 5 give "3.12.5".
                ProjectVersion = $"{slaveIDResponse.Data.HWCode}.{slaveIDResponse.Data.MachineType}.{slaveIDResponse.Data.FWRelease}";

                // The device must report at least one legacy PJ firmware section or one v3 Applica
                // section. Without either, the product paths could not be set, so the load stops.
                if (!slaveIDResponse.Data.OptionalSections.Any(option =>
                    option.SectionType == OptionalSectionType.v2_Legacy_PJ_Firmware ||
                    option.SectionType == OptionalSectionType.v3_Applica))
                {
                    // Verbose mode shows a technical diagnostic message; normal mode shows the
                    // generic localized warning.
                    if (IsVerboseEnabled)
                    {
                        var autoMessage = "Unable to find a valid section type with cmd17";
                        DebugLogsUtils.WriteLine($@"[{DateTime.UtcNow}] {ObvaVex.Commissioning.Resources.CommissioningStrings.DiagnosisInfo}:{autoMessage}");
                        DialogService.ShowMessage(new DialogMessageSettings(autoMessage, DialogMessageType.Warning, DialogButton.OK));
                    }
                    else
                    {
                        DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {ApplicaStrings.UnableToLoadWorkspace}");
                        DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.UnableToLoadWorkspace, DialogMessageType.Warning, DialogButton.OK));
                    }
                    Close(true).ConfigureAwait(false);
                    return;
                }

                // A legacy section has no OV identity, so OV_MachineCode is empty and OV_OemID is
                // Guid.Empty. The base OEM id and machine code go straight into both path sets.
                var optionalSection = slaveIDResponse.Data.OptionalSections.FirstOrDefault(option => option.SectionType == OptionalSectionType.v2_Legacy_PJ_Firmware);
                if (optionalSection != null)
                {
                    var scData = (LegacyPJFirmwareOptionalSection) optionalSection;
                    CurrentSerialNumber = scData.UUIDPribero;
                    TargetOemInfo = new OemInfo
                    {
                        MachineCode = scData.MachineCode,
                        OemId = scData.OemID,
                        OV_MachineCode = string.Empty,
                        OV_OemID = Guid.Empty
                    };

                    Paths.SetProductPath(TargetOemInfo.OemId, scData.ProjectID, ProjectVersion,
                        TargetOemInfo.MachineCode);

                    PersonalPaths.SetProductPath(TargetOemInfo.OemId, scData.ProjectID, ProjectVersion,
                        TargetOemInfo.MachineCode);
                }

                // The sections are checked in order: legacy, then standard, then Applica. A v3
                // standard section therefore replaces any serial number already taken from a
                // legacy section.
                optionalSection = slaveIDResponse.Data.OptionalSections.FirstOrDefault(option =>
                    option.SectionType == OptionalSectionType.v3_Standard);
                if (optionalSection != null)
                {
                    var stdData = (StandardOptionalSection) optionalSection;
                    CurrentSerialNumber = stdData.UUIDPribero;
                }

                // An Applica section replaces both the version built from the response header and
                // any OEM info taken from a legacy section.
                optionalSection = slaveIDResponse.Data.OptionalSections.FirstOrDefault(option =>
                    option.SectionType == OptionalSectionType.v3_Applica);
                if (optionalSection != null)
                {
                    var scData = (ApplicaOptionalSection) optionalSection;
                    ProjectVersion = scData.ProjectRelease;
                    TargetOemInfo = new OemInfo
                    {
                        MachineCode = scData.MachineCode,
                        OV_MachineCode = scData.OvMachineCode,
                        OemId = scData.OemID,
                        OV_OemID = scData.OvOemID
                    };

                    // The OV pair is used only when OV_OemID is valid, and then both id and
                    // machine code come from it. For example, with an invalid OV_OemID the paths
                    // use OemId and MachineCode, even if OV_MachineCode is set.
                    var oemId = TargetOemInfo.OV_OemID.IsValid() ? TargetOemInfo.OV_OemID : TargetOemInfo.OemId;
                    var machineCode = TargetOemInfo.OV_OemID.IsValid()
                        ? TargetOemInfo.OV_MachineCode
                        : TargetOemInfo.MachineCode;

                    Paths.SetProductPath(oemId, scData.ProjectID, ProjectVersion, machineCode);
                    PersonalPaths.SetProductPath(oemId, scData.ProjectID, ProjectVersion, machineCode);
                }

                // The serial is written as 16 uppercase hex digits, zero-padded. For example, 255
                // becomes "00000000000000FF". A serial that no section supplied stays at the reset
                // value 0 and becomes sixteen zeros.
                DeviceInfo.SerialNumber = $"{CurrentSerialNumber:X16}";
                // A null Channel counts as disconnected.
                if (!(Channel?.Connected ?? false))
                {
                    DialogService.ShowMessage(new DialogMessageSettings(
                        ApplicaStrings.ConnectionLost, DialogMessageType.Warning, DialogButton.OK));
                    Close(true).ConfigureAwait(false);
                    return;
                }

                // When the device supplies commissioning info, its version takes precedence over
                // every earlier version. The paths are re-set with their current OEM, product and
                // machine code, and only the version changes.
                LegacyManager.GetCommissioningInfo(out var commissioningInfo, slaveIDResponse.SlaveAddress, e?.Value);
                CurrentCommissioningInfo = commissioningInfo;

                if (CurrentCommissioningInfo != null)
                {
                    ProjectVersion = CurrentCommissioningInfo.Info.Version;
                    Paths.SetProductPath(Paths.OemId, Paths.ProductId, ProjectVersion,
                        Paths.MachineCode);

                    PersonalPaths.SetProductPath(PersonalPaths.OemId, PersonalPaths.ProductId, ProjectVersion,
                        PersonalPaths.MachineCode);
                }

                if (!(Channel?.Connected ?? false))
                {
                    DialogService.ShowMessage(new DialogMessageSettings(
                        ApplicaStrings.ConnectionLost, DialogMessageType.Warning, DialogButton.OK));
                    Close(true).ConfigureAwait(false);
                    return;
                }

                // Progress step 2 of 4. Step 3 is reported only when logs are downloaded, so the
                // shown steps can jump from 2 to 4.
                e.Value.Title = string.Format(CommissioningStrings.LoadWorkspaceTitle, 2, 4);
                e.Value.Message = CommissioningStrings.CheckingCloudContent;

                // A non-empty return is an error text. It is logged and shown, but the load goes
                // on with whatever package content is already on disk.
                var ensurementMessage =
                    WorkspacePackageProvider.EnsureWorkspacePackage(Paths, e.Value, false,
                        GetDeviceIdiom(),
                        GetCategoryTargetToDownload(),
                        GetCategoriesToDownload(),
                        GetLanguagesToDownload(),
                        GetEnvironment(),
                        GetTenant(),
                        GetToken());

                if (!string.IsNullOrEmpty(ensurementMessage))
                {
                    DebugLogsUtils.WriteLine($@"[{DateTime.UtcNow}] {Components.Resources.ComponentsStrings.Error}:{ensurementMessage}");
                    DialogService.ShowMessage(new DialogMessageSettings(ensurementMessage, Components.Resources.ComponentsStrings.Error, DialogMessageType.Error, DialogButton.OK));
                }

                // The manifest is read from the product path set above, so that path must be final
                // before this point.
                ProductManifest = ProductManifest.Load(Paths.ManifestFilePath);
                if (IsVerboseEnabled && ProductManifest != null)
                {
                    ShowDebugInfo(ProductManifest);
                }

                // Local fallback, used only when the device returned no commissioning info. The
                // .stc file is tried first, then an XML file (which needs an Applica section),
                // then a .2cf file (which needs both Applica and pCO sections). Each later match
                // replaces the earlier result. Only the first file the directory listing returns
                // is used for each extension.
                if (CurrentCommissioningInfo == null)
                {
                    if (Directory.Exists(Paths.MemoryLayoutFolder))
                    {
                        var stcFile = Directory
                            .GetFiles(Paths.MemoryLayoutFolder, "*.stc").FirstOrDefault();
                        if (stcFile != null)
                            CurrentCommissioningInfo = CommissioningInfo.Load(stcFile);

                        var sctData = slaveIDResponse.Data.OptionalSections.FirstOrDefault(
                            option =>
                                option.SectionType == OptionalSectionType.v3_Applica) as ApplicaOptionalSection;

                        // The extension is lowercased before the comparison, so ".XML" and ".xml"
                        // both match.
                        var isaiFile = Directory.GetFiles(Paths.MemoryLayoutFolder, "*", SearchOption.TopDirectoryOnly).FirstOrDefault(f => f.ToLower().EndsWith(".xml"));
                        if (isaiFile != null && sctData != null)
                        {
                            CurrentCommissioningInfo = LoadCommissioningInfoFromIsaiXml(isaiFile, sctData);
                        }

                        var cfFile = Directory.GetFiles(Paths.MemoryLayoutFolder, "*", SearchOption.TopDirectoryOnly).FirstOrDefault(f => f.ToLower().EndsWith(".2cf"));
                        var pJOptionalSection = slaveIDResponse.Data.OptionalSections.FirstOrDefault(
                            option =>
                                option.SectionType == OptionalSectionType.v3_pCO) as PcoOptionalSection;
                        if (cfFile != null && sctData != null && pJOptionalSection != null)
                        {
                            CurrentCommissioningInfo = LoadCommissioningInfoFrom2CF(cfFile, sctData, pJOptionalSection);
                        }
                    }

                    // The result is checked again because the folder may be missing or hold none
                    // of the usable files.
                    if (CurrentCommissioningInfo == null)
                    {
                        DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {ApplicaStrings.UnableToLoadWorkspace}");
                        DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.UnableToLoadWorkspace, DialogMessageType.Warning,
                            DialogButton.OK));
                        Close(true).ConfigureAwait(false);
                        return;
                    }
                }

                // With custom Modbus, the endianness of every ModbusRTU layout parameter is chosen
                // from its Dimension. Dimension 2 gives big endian and every other value gives
                // little endian. For example, a parameter with Dimension 1 is read little endian.
                if (useCustomModbus)
                {
                    var mulParamLayout = CurrentCommissioningInfo.Layouts.FirstOrDefault(l =>
                        l.Type == CommissioningLayoutType.ModbusRTU);

                    var parameters = mulParamLayout?.Parameters;

                    parameters?.ForEach(p =>
                        p.Endianness = p.Dimension == 2 ? Endianness.BigEndian : Endianness.LittleEndian);
                }

                // Parameter names are the keys used later to match layout entries and workspace
                // data, so one blank name stops the load.
                if (CurrentCommissioningInfo.Parameters.Any(p => string.IsNullOrWhiteSpace(p.Name)))
                {
                    DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {ApplicaStrings.GetParametersMetadataError}");
                    DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.GetParametersMetadataError, DialogMessageType.Warning, DialogButton.OK));
                    Close(true).ConfigureAwait(false);
                    return;
                }

                CurrentWorkspaceData = TryGetWorkspaceData(CurrentCommissioningInfo);
                if (CurrentWorkspaceData == null)
                {
                    DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {ApplicaStrings.UnableToLoadWorkspace}");
                    DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.UnableToLoadWorkspace, DialogMessageType.Warning,
                        DialogButton.OK));
                    Close(true).ConfigureAwait(false);
                    return;
                }

                ApplicationInfo = CurrentCommissioningInfo.Info;

                // Get languages from .stc
                var langsList = new List<LanguageData>(CurrentWorkspaceData.Languages);
                if (langsList.Count == 0)
                {
                    LegacyManager.GetLanguageData(out var langs, slaveIDResponse.SlaveAddress, e?.Value);
                    // A null language array from the device is treated as empty.
                    foreach (var embeddedLanguage in langs ?? Array.Empty<LanguageData>())
                    {
                        if (langsList.Any(item => item.Name == embeddedLanguage.Name))
                            continue;

                        langsList.Add(embeddedLanguage);
                    }

                }

                if (Directory.Exists(Paths.LocalizationsFolder))
                {
                    var file2ctFile = Directory
                        .GetFiles(Paths.LocalizationsFolder, "*.2ct")
                        .FirstOrDefault();
                    if (file2ctFile != null)
                    {
                        var file2ct = new File2CT();
                        file2ct.Load(file2ctFile);
                        // Each .2ct language takes its ISO name. Each key maps to its Name and the
                        // description of its first translation. A key with no translations makes
                        // First throw, which the outer catch turns into a closed workspace.
                        foreach (var file2ctLanguage in file2ct.LanguagesDefinition.Languages.Select(ld =>
                            new LanguageData
                            {
                                Name = ld.Value.ISOName,
                                Values = ld.Value.Keys.Select(l =>
                                        new LanguageValue(l.Value.Name, l.Value.Translations.First().Value.Description))
                                    .ToArray()
                            }))
                        {
                            if (langsList.Any(item => item.Name == file2ctLanguage.Name))
                                continue;

                            langsList.Add(file2ctLanguage);
                        }
                    }
                }

                if (langsList.Count == 0)
                {
                    if (Directory.Exists(Paths.MemoryLayoutFolder))
                    {
                        var isaiFile = Directory.GetFiles(Paths.MemoryLayoutFolder, "*", SearchOption.TopDirectoryOnly).FirstOrDefault(f => f.ToLower().EndsWith(".xml"));
                        if (isaiFile != null)
                        {
                            // Any null along the ISAI chain gives an empty value list rather than
                            // an exception.
                            var isai = Pribero.Compiler.Helpers.ISAIHelper.Load(isaiFile);
                            langsList.Add(new LanguageData
                            {
                                Name = "default",
                                Values = isai?.isai_ext?.e?.Select(e => new LanguageValue(e.n, e.d)).ToArray() ??
                                         new LanguageValue[0]
                            });
                        }
                    }
                }

                CurrentWorkspaceData.Languages = langsList.ToArray();

                // Get profile from .stc
                var profilesList = new List<ProfileData>(CurrentWorkspaceData.Profiles);
                // A profile is retrieved only when the .stc supplies none and the default profile
                // is not forced. A mismatch reported by ProfileMatch aborts the whole load.
                if (profilesList.Count == 0 && !useDefaultProfile)
                {
                    var profile = RetrieveProfile();
                    if (profile != null)
                    {
                        ensurementMessage = ProfileMatch(profile, CurrentCommissioningInfo.Info);
                        if (!string.IsNullOrEmpty(ensurementMessage))
                        {
                            DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {ensurementMessage}");
                            DialogService.ShowMessage(new DialogMessageSettings(ensurementMessage, DialogMessageType.Warning,
                                DialogButton.OK));
                            Close(true).ConfigureAwait(false);
                            return;
                        }

                        profilesList.Add(profile);
                    }
                }


                // Both operands are plain bools, so | gives the same result as ||. The extra
                // profile has an empty name in default-profile mode and "ReservedPriberoProfile"
                // otherwise, and it takes the workspace parameter list.
                if (IsPriberoUser | useDefaultProfile)
                {
                    var profile = new ProfileData(useDefaultProfile ? string.Empty : "ReservedPriberoProfile")
                    {
                        Parameters = CurrentWorkspaceData.Parameters
                    };

                    //Take the "admin" parameters to change them from visible to hidden
                    var adminParameters = CurrentWorkspaceData.Parameters.Where(item =>
                        item.Attributes != null && item.Attributes.Contains(ParameterAttributes.Admin) &&
                        !item.ReadOnly);
                    // Only admin parameters that are not read-only get Reserved appended, and they
                    // keep all their existing attributes.
                    foreach (var parameter in profile.Parameters)
                    {
                        if (adminParameters.Contains(parameter))
                        {
                            parameter.Attributes = parameter.Attributes.Concat(new[] {ParameterAttributes.Reserved})
                                .ToArray();
                        }
                    }

                    profilesList.Add(profile);
                }

                // Profiles can still be missing here when the .stc had none, retrieval returned
                // null, and neither the Pribero-user nor the default-profile path added one.
                if (profilesList.Count <= 0)
                {
                    DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {ApplicaStrings.MissingProfiles}");
                    DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.MissingProfiles, DialogMessageType.Warning,
                        DialogButton.OK));
                    Close(true).ConfigureAwait(false);
                    return;
                }

                CurrentWorkspaceData.Profiles = profilesList.ToArray();

                if (!(Channel?.Connected ?? false))
                {
                    DialogService.ShowMessage(new DialogMessageSettings(
                        ApplicaStrings.ConnectionLost, DialogMessageType.Warning, DialogButton.OK));
                    Close(true).ConfigureAwait(false);
                    return;
                }

                //Log Management
                RegistryService.TryGetValue("LogMgmtDownloadOnConnection", out bool downloadLogsOnConnection, false);
                if (downloadLogsOnConnection && CurrentCommissioningInfo?.Layouts?.Any(l => l.Type == CommissioningLayoutType.LogManagement) == true)
                {
                    e.Value.Title = string.Format(CommissioningStrings.LoadWorkspaceTitle, 3, 4);
                    e.Value.Message = CommissioningStrings.RetrievingDeviceLogs;
                    RetrieveLogsFromDevice(e.Value, false);
                }

                if (!(Channel?.Connected ?? false))
                {
                    DialogService.ShowMessage(new DialogMessageSettings(
                        ApplicaStrings.ConnectionLost, DialogMessageType.Warning, DialogButton.OK));
                    Close(true).ConfigureAwait(false);
                    return;
                }

                e.Value.Title = string.Format(CommissioningStrings.LoadWorkspaceTitle, 4, 4);
                e.Value.Message = CommissioningStrings.OpeningWorkspace;
                // Progress step 4 of 4. A failed result is always logged in full; the dialog shows
                // it in full only in verbose mode.
                var loadResult = LoadWorkspace(CurrentWorkspaceData);
                if (loadResult.NotOk())
                {
                    DebugLogsUtils.WriteLine($@"[{DateTime.UtcNow}] {CommissioningStrings.DiagnosisInfo}:{loadResult.ToString()}");
                    if (IsVerboseEnabled)
                    {
                        DialogService.ShowMessage(new DialogMessageSettings(
                        loadResult.ToString(), CommissioningStrings.DiagnosisInfo, DialogMessageType.Error, DialogButton.OK));
                    }
                    else
                    {
                        DialogService.ShowMessage(new DialogMessageSettings(
                        ApplicaStrings.UnableToLoadWorkspace, DialogMessageType.Warning, DialogButton.OK));
                    }
                   
                    Close(true).ConfigureAwait(false);
                    return;
                }

                // The device-side Modbus commands must be loaded before the watches below use
                // LegacyManager.ModbusManager.
                LegacyManager.Load(CurrentWorkspaceData.ModbusCommandsInfo, slaveIDResponse.SlaveAddress, useDelay);

                var layout = CurrentWorkspaceData.Layouts.FirstOrDefault(layout =>
                    layout.Type == CommissioningLayoutType.ModbusRTU);

                // Fill the "Watch" object of each Workspace Parameter. Watch objects will contain async get/set methods to Read/Write from Machine
                foreach (var parameter in Workspace.Parameters)
                {
                    // A parameter gets a watch only when the ModbusRTU layout and the workspace
                    // data both have an entry with its name; other parameters are left unchanged.
                    // Priority is Normal without delay. With delay it is CodeParameter for code
                    // parameters and Low for all others.
                    var layoutInfo = layout?.GetParameter(parameter.Name);
                    var paramData = CurrentWorkspaceData
                        ?.Parameters
                        ?.Where(p => p.Name == parameter.Name)
                        ?.FirstOrDefault();

                    var paramInfo = paramData != null ? WorkspaceConverter.ConvertParameter(paramData) : null;

                    if (layoutInfo != null && paramInfo != null)
                    {
                        parameter.Watch = new ModbusWatch(LegacyManager.ModbusManager, paramInfo, layoutInfo,
                            useDelay ? parameter.DataKind == DataKind.CodeParameter ? ModbusParameterPriority.CodeParameter : ModbusParameterPriority.Low : ModbusParameterPriority.Normal)
                        {
                            IsMonitored = true
                        };
                    }
                }

                // The handler is attached before StartMonitoring, so the first monitoring pass
                // cannot finish before it is listening.
                LegacyManager.ModbusManager.FirstMonitoringCompleted += LegacyManager_ModbusManager_FirstMonitoringCompleted;

                // This checks the profiles of the opened workspace, not only the data that was
                // passed in, since the checks before the load may not match what LoadWorkspace
                // produced.
                var profileNames = Workspace.Profiles?.Select(p => p.Name)?.ToArray();
                if (profileNames == null || profileNames.Length == 0)
                {
                    DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {ApplicaStrings.MissingProfiles}");
                    DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.MissingProfiles, DialogMessageType.Warning,
                        DialogButton.OK));
                    Close(true).ConfigureAwait(false);
                    return;
                }

                // A non-empty result means the profile could not be applied. No dialog is shown
                // here, only the close.
                var profileResult = SetProfile(cts.Token);
                if (!string.IsNullOrEmpty(profileResult))
                {
                    Close(true).ConfigureAwait(false);
                    return;
                }

                // Alarms and the load-completed notification come before monitoring starts. The
                // last write time is stamped just before the monitoring traffic begins.
                InitializeAlarms();
                OnLoadCompleted();

                LegacyManager.ModbusMaster.Transport.WriteExecuted -= Transport_WriteExecuted;
                LastModbusWriteExecutedTime = DateTime.Now;
                LegacyManager.ModbusManager.StartMonitoring();
            }
            catch (Exception ex)
            {
                // Any exception in the load is logged with its stack trace. The stack trace
                // reaches the dialog only in verbose mode, and the workspace is closed in both
                // cases.
                DebugLogsUtils.WriteLine(
                    $"[{DateTime.UtcNow}] {ApplicaStrings.UnableToLoadWorkspace}:{ex.Message}{Environment.NewLine}{ex.StackTrace}");
                if (IsVerboseEnabled)
                {
                    DialogService.ShowMessage(new DialogMessageSettings(ex.Message + Environment.NewLine + ex.StackTrace, ObvaVex.Commissioning.Mobile.Resources.ApplicaStrings.UnableToLoadWorkspace, DialogMessageType.Error, DialogButton.OK));
                }
                else
                {
                    DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.UnableToLoadWorkspace, DialogMessageType.Warning,
                        DialogButton.OK));
                }
                Close(true).ConfigureAwait(false);
            }
            finally
            {
                // This runs on every exit: boot mode, each early return, an exception, or success.
                if (Channel != null)
                {
                    Channel.ConnectionStatusChanged -= OnConnectionStatusChanged;
                }
            }
        }
        #endregion
    }
}
