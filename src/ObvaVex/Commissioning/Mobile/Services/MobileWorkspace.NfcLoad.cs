/*
 * Loads a commissioning workspace from data read over NFC rather than from a live connection, and
 * applies configurations to it. LoadNFCWorkspace builds the target and device identity from the
 * NFC header, resolves product paths, ensures the workspace package and reads the product file and
 * workspace data. It then merges profiles, loads the workspace and links each parameter to an NFC
 * watch before checking the header's project identity and layout CRC. Each failure is logged,
 * reported in a dialog and followed by closing the workspace. RetrieveWorkspace applies a
 * configuration and, while the connection is not alive (as LoadNFCWorkspace leaves it), subscribes
 * the value-applying handler only for the duration of that call.
 */
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Targeting;
using System.Threading.Tasks;
using ObvaVex.Commissioning.Resources;
using ObvaVex.InternalErrors;
using ObvaVex.Commissioning.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using ObvaVex.Commissioning.Mobile.DataModels.NFC;
using System.Linq;
using static ObvaVex.InternalErrors.ErrsExtensions;
using ObvaVex.Components.Services;
using ObvaVex.Components.Resources;
using ObvaVex.Targeting.BusinessModels;
using ObvaVex.Commissioning.Mobile.NFC;
using ObvaVex.Commissioning.Mobile.DataModels;

namespace ObvaVex.Commissioning.Mobile.Services
{
    /// <summary>
    /// Mobile application workspace.
    /// </summary>
    public partial class MobileWorkspace : WorkspaceDesignerViewModel
    {
        /// <summary>
        /// Applies the given configuration to the workspace parameters.
        /// </summary>
        /// <param name="operation">Loading operation.</param>
        /// <param name="configuration">Configuration to apply.</param>
        /// <returns>The operation result and the diagnostics.</returns>
        public async Task<(bool, DiagnosticsContainer)> RetrieveWorkspace(LoadingOperation operation, Configuration configuration)
        {
            // Configure events
            if (!IsConnectionAlive)
                ConfigurationManager.ApplyingValue += ConfigurationManager_ApplyingValue;

            // Get workspace
            bool result = false;
            // Stays null when the configuration is never applied, so callers can receive (false,
            // null).
            DiagnosticsContainer diagnostics = null;
            try
            {
                // Non-full configurations skip MatchApp through short-circuit evaluation; a full
                // configuration is applied only when MatchApp returns true, otherwise the result
                // stays false.
                if (configuration.Type != ConfigurationType.Full || await this.MatchApp(configuration))
                {
                    // Try to upload parameters to the data modules
                    result = this.ApplyConfiguration(configuration, out diagnostics, true, 2, clear: false, throwOnUnknown: true, updateProgress: (progress, total) => operation?.UpdateProgress(progress, total));
                }
            }
            finally
            {
                // Unconfigure events
                if (!IsConnectionAlive)
                    ConfigurationManager.ApplyingValue -= ConfigurationManager_ApplyingValue;
            }
            // The handler has already been removed in the finally block by this point, including
            // when ApplyConfiguration throws.
            return (result, diagnostics);
        }
        /// <summary>
        /// Loads the NFC workspace.
        /// </summary>
        /// <param name="nfcHeader">NFC header.</param>
        /// <param name="operation">Loading operation.</param>
        public void LoadNFCWorkspace(NFCHeader nfcHeader, LoadingOperation operation)
        {
            // Every exit path assigns this flag, but no value is returned from the method.
            bool result = false;
            try
            {
                // Set target information
                this.IsConnectionAlive = false;
                // Setting IsConnectionAlive to false first also makes later RetrieveWorkspace
                // calls subscribe the ApplyingValue handler. The OV_ fields take the Ov values
                // only when OvOEMId is valid and fall back to the plain header values otherwise.
                TargetOemInfo = new ObvaVex.Communication.CommMasterTypes.OemInfo()
                {
                    MachineCode = nfcHeader.OEMInfoHeader.MachineCode,
                    OV_MachineCode = nfcHeader.OEMInfoHeader.OvOEMId.IsValid() ? nfcHeader.OEMInfoHeader.OvMachineCode : nfcHeader.OEMInfoHeader.MachineCode,
                    OemField1 = nfcHeader.OEMInfoHeader.OEMField1,
                    OemField2 = nfcHeader.OEMInfoHeader.OEMField2,
                    OemField3 = nfcHeader.OEMInfoHeader.OEMField3,
                    OemId = nfcHeader.OEMInfoHeader.OEMId,
                    OV_OemID = nfcHeader.OEMInfoHeader.OvOEMId.IsValid() ? nfcHeader.OEMInfoHeader.OvOEMId : nfcHeader.OEMInfoHeader.OEMId,
                    ProductionDate = ObvaVex.Communication.CommUtils.FromDeviceTime(nfcHeader.OEMInfoHeader.OEMProductionDate),
                };

                // Device Info
                this.DeviceInfo = new DeviceInfoData()
                {
                    FirmwareVersion = ObvaVex.Communication.CommMasterTypes.DevVer.Format(nfcHeader.DeviceInfoNfcHeader.FirmwareVersion),
                    BootloaderVersion = ObvaVex.Communication.CommMasterTypes.DevVer.Format(nfcHeader.DeviceInfoNfcHeader.BootloaderVersion),
                    SerialNumber = string.Format("{0:X16}", nfcHeader.DeviceInfoNfcHeader.SerialNumber),
                };

                // OV_OemID already holds either OvOEMId or OEMId. For example, with an invalid
                // OvOEMId and a valid OEMId, both ternaries pick the OV_ values, which equal OEMId
                // and MachineCode.
                Guid projectOEMId = (TargetOemInfo.OV_OemID.IsValid()) ? TargetOemInfo.OV_OemID : TargetOemInfo.OemId;
                string machineCode = (TargetOemInfo.OV_OemID.IsValid()) ? TargetOemInfo.OV_MachineCode : TargetOemInfo.MachineCode;
                // ProjectVersion must be set before both SetProductPath calls, which read it.
                ProjectVersion = nfcHeader.StoneNfcHeader.ProjectVersion;
                // Get paths
                Paths.SetProductPath(projectOEMId, nfcHeader.StoneNfcHeader.ProjectGuid, ProjectVersion, machineCode);
                // Get Personal paths
                PersonalPaths.SetProductPath(projectOEMId, nfcHeader.StoneNfcHeader.ProjectGuid, ProjectVersion, machineCode);

                // Ensure workspace package
                string error = WorkspacePackageProvider.EnsureWorkspacePackage(Paths, operation, false, GetDeviceIdiom(), GetCategoryTargetToDownload(), GetCategoriesToDownload(), GetLanguagesToDownload(), GetEnvironment(), GetTenant(), GetToken());
                // A package error is only logged and shown as information; loading continues and
                // relies on whatever files are already under Paths.
                if (!string.IsNullOrEmpty(error))
                {
                    DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {ComponentsStrings.Error}:{error}");
                    DialogService.ShowMessage(new DialogMessageSettings(error, ComponentsStrings.Error, DialogMessageType.Information));
                }

                // Load the manifest
                ProductManifest = ObvaVex.Commissioning.DataModels.ProductManifest.Load(Paths.ManifestFilePath);

                // Show info
                if (IsVerboseEnabled && ProductManifest != null)
                    ShowDebugInfo(ProductManifest);

                // Retrieve the product file
                CommissioningInfo info = null;
                if (Directory.Exists(Paths.MemoryLayoutFolder))
                {
                    // Only one .stc file is used; if several exist, the one chosen depends on
                    // Directory.GetFiles ordering, which is not guaranteed.
                    string productFilePath = Directory.GetFiles(Paths.MemoryLayoutFolder, "*.stc").FirstOrDefault();
                    if (productFilePath != null)
                        info = CommissioningInfo.Load(productFilePath);
                }

                // Not found?
                if (info == null)
                {
                    // Close is started without awaiting its task, so the method returns while
                    // closing proceeds; later branches follow the same pattern.
                    result = false;
                    DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {ApplicaStrings.UnableToLoadWorkspace}");
                    DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.UnableToLoadWorkspace, DialogMessageType.Warning));
                    Close(true).ConfigureAwait(false);
                    return;
                }

                // A null result is reported as a failed download rather than as an unreadable
                // workspace.
                WorkspaceData data = TryGetWorkspaceData(info);
                if (data == null)
                {
                    result = false;
                    DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {ApplicaStrings.DownloadFailed}");
                    DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.DownloadFailed, DialogMessageType.Warning));
                    Close(true).ConfigureAwait(false);
                    return;
                }

                // Assigned only once both the product file and its workspace data have been
                // obtained.
                ApplicationInfo = info.Info;
                // Try to load the default profile
                var profiles = new List<ProfileData>(data.Profiles);
                // A separately retrieved profile is used only when the workspace data carries no
                // profiles; it must pass ProfileMatch against the product info before it is added.
                if (profiles.Count <= 0)
                {
                    var profile = RetrieveProfile();
                    if (profile != null)
                    {
                        // A non-empty string from ProfileMatch is treated as the mismatch message
                        // and shown as is.
                        string profileError = ProfileMatch(profile, info.Info);
                        if (!string.IsNullOrEmpty(profileError))
                        {
                            result = false;
                            DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {profileError}");
                            DialogService.ShowMessage(new DialogMessageSettings(profileError, DialogMessageType.Warning));
                            Close(true).ConfigureAwait(false);
                            return;
                        }
                        profiles.Add(profile);
                    }
                }

                // Add reserved parameters for pribero users
                if (IsPriberoUser)
                {
                    // Every parameter that has the PriberoProfile attribute and is not read-only
                    // gets ReadOnly appended to its attributes; the Attributes null check in the
                    // filter makes the later Concat safe for those items.
                    var priberoProfile = new ProfileData("ReservedPriberoProfile");
                    priberoProfile.Parameters = data.Parameters;
                    var filteredItems = data.Parameters.Where(item => item.Attributes != null && item.Attributes.Contains(ParameterAttributes.PriberoProfile) && !item.ReadOnly);
                    foreach (var profileParam in priberoProfile.Parameters)
                    {
                        if (filteredItems.Contains(profileParam))
                        {
                            profileParam.Attributes = profileParam.Attributes.Concat(new ParameterAttributes[] { ParameterAttributes.ReadOnly }).ToArray();
                        }
                    }
                    // Because this profile is always added for these users, the count check below
                    // can fail only for other users.
                    profiles.Add(priberoProfile);
                }

                // Check profiles count
                if (profiles.Count <= 0)
                {
                    // Reached when the data had no profiles and either RetrieveProfile returned
                    // null or no reserved profile was added.
                    result = false;
                    DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {ApplicaStrings.MissingProfiles}");
                    DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.MissingProfiles, DialogMessageType.Warning));
                    Close(true).ConfigureAwait(false);
                    return;
                }
                // Writes the merged list back so LoadWorkspace sees the retrieved and reserved
                // profiles.
                data.Profiles = profiles.ToArray();

                // Load the workspace
                operation.Title = string.Format(CommissioningStrings.LoadWorkspaceTitle, 2, 2);
                operation.Message = CommissioningStrings.OpeningWorkspace;
                // Title and message are set first so the loading operation shows step 2 of 2 while
                // LoadWorkspace runs.
                Errs loadResult = LoadWorkspace(data);
                if (loadResult.NotOk())
                {
                    // The full diagnosis is always logged; the dialog shows it only in verbose
                    // mode and otherwise gives the generic message.
                    DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {CommissioningStrings.DiagnosisInfo}:{loadResult.ToString()}");
                    if (IsVerboseEnabled)
                        DialogService.ShowMessage(new DialogMessageSettings(loadResult.ToString(), CommissioningStrings.DiagnosisInfo, type: DialogMessageType.Information));
                    else
                        DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.UnableToLoadWorkspace, DialogMessageType.Warning));
                    Close(true).ConfigureAwait(false);
                    return;
                }
                // If no layout has the LastValidation type, reading Crc throws and the catch block
                // below reports the failure and closes the workspace.
                var layoutInfoLastValidation = Workspace.Layouts.FirstOrDefault(l => l.Type == CommissioningLayoutType.LastValidation);
                uint calculatedVarLayoutCrc = layoutInfoLastValidation.Crc;
                // Link watch
                foreach (var param in Workspace.Parameters)
                {
                    // Parameters missing from the last-validation layout get no watch and are not
                    // monitored over NFC.
                    ParameterLayoutInfo paramLayout = layoutInfoLastValidation.GetParameter(param.Name);
                    if (paramLayout != null)
                        param.Watch = new NFCWatch(NfcManager, BusinessModels.WorkspaceConverter.ConvertParameter(param.Data), paramLayout) { IsMonitored = true };
                }
                // Removes itself on its first call, so FirstMonitoringCompleted is set once per
                // load and the handler does not pile up across loads.
                void OnFirstMonitoringCompleted(object sender, EventArgs eventArgs)
                {
                    FirstMonitoringCompleted = true;
                    NfcManager.FirstMonitoringCompleted -= OnFirstMonitoringCompleted;
                }
                NfcManager.FirstMonitoringCompleted += OnFirstMonitoringCompleted;
                // The watches and the NFC data model are set up before the identity checks below,
                // so a mismatch closes a workspace that is already linked to the NFC manager.
                NfcManager.SetNfcDataModel(layoutInfoLastValidation.Size, Workspace.Info, TargetOemInfo, nfcHeader.DeviceInfoNfcHeader.SerialNumber);

                // Check.  If ERRORS NOT MATCH: CLOSE WORKSPACE
                if (!Workspace.Info.Guid.Equals(nfcHeader.StoneNfcHeader.ProjectGuid))
                {
                    // The project GUID stored on the tag must equal the one in the loaded
                    // workspace.
                    result = false;
                    DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {CommissioningStrings.Error}:{ApplicaStrings.ProjectIDMatchError}");
                    DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.ProjectIDMatchError, DialogMessageType.Warning));
                    Close(true).ConfigureAwait(false);
                    return;
                }
                // Compares the CRC of the last-validation variable layout with the geometry value
                // stored on the tag.
                if (calculatedVarLayoutCrc != nfcHeader.StoneNfcHeader.VariablesGeometry)
                {
                    result = false;
                    DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {CommissioningStrings.Error}:{ApplicaStrings.GeometryMatchError}");
                    DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.GeometryMatchError, DialogMessageType.Warning));
                    Close(true).ConfigureAwait(false);
                    return;
                }

                // Its profile set and its load told, as the other ways do
                if (!string.IsNullOrEmpty(SetProfile()))
                {
                    // A non-empty string from SetProfile counts as failure; this branch shows the
                    // generic message, not that string, and writes no log line.
                    result = false;
                    DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.UnableToLoadWorkspace, DialogMessageType.Warning));
                    Close(true).ConfigureAwait(false);
                    return;
                }
                // Reached only after every check above has passed and a profile has been set.
                OnLoadCompleted();

                // The only assignment of true, made after OnLoadCompleted returns without
                // throwing.
                result = true;
            }
            catch (Exception ex)
            {
                // Catches any exception from the steps above, such as a missing header section or
                // a failing file load.
                result = false;
                // The log always includes the stack trace; the dialog shows it only in verbose
                // mode.
                DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {ApplicaStrings.UnableToLoadWorkspace}:{ex.Message}{System.Environment.NewLine}{ex.StackTrace}");
                if (IsVerboseEnabled)
                    DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.UnableToLoadWorkspace, ex.Message + System.Environment.NewLine + ex.StackTrace, type: DialogMessageType.Information));
                else
                    DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.UnableToLoadWorkspace, DialogMessageType.Warning));
                // The workspace is closed here too, as on every other failure path.
                Close(true).ConfigureAwait(false);
            }
        }
    }
}
