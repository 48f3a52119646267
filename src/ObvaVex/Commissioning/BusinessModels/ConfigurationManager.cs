/*
 * Applies a configuration to a device. It validates each parameter's text value, writes the valid
 * ones through their watches, and can then wait and read them back to verify them. Init sets the
 * options that steer this: verification and its delay in seconds, stopping at the first error, and
 * writing only modified parameters. Each outcome goes into Diagnostics, which each apply clears
 * first. The clone path first downloads a binary pack when one is given and OK, then rebuilds the
 * configuration from the pack's commissioning info, binding watches to the target. Static helpers
 * decide whether application, firmware or bootloader binaries differ, and compute parameter memory
 * addresses.
 */
using ObvaVex.Collections;
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Commissioning.Resources;
using ObvaVex.Communication;
using ObvaVex.Communication.CommMasterTypes;
using ObvaVex.Components.Services;
using ObvaVex.Targeting;
using ObvaVex.Targeting.BusinessModels;
using ObvaVex.Targeting.Messages;
using ObvaVex.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObvaVex.Commissioning.BusinessModels
{

    public class ConfigurationManager

    {

        /// <summary>
        /// This is in seconds: VerifyParametersToDevice multiplies it by 1000, so 5 waits 5000 ms.
        /// </summary>
        public const int DefaultParameterVerifyDelay = 5;

        /// <summary>
        /// Raised once for each parameter whose watch accepted the write, during the write pass and
        /// before any verification.
        /// </summary>
        public event EventHandler<ApplyingValueEventArgs> ApplyingValue;

        /// <summary>
        /// Raised at each stage with a new ProcessInfo. Only the BeginApplyingConfig instance is
        /// read back afterwards.
        /// </summary>
        public event EventHandler<ProcessInfo> OnProcess;

        #region PROPERTIES

        public DiagnosticsContainer Diagnostics { get; private set; }

        public bool Verify { get; private set; }

        public int VerifyDelay { get; private set; }

        public bool StopOnError { get; private set; }

        public bool SmartApply { get; private set; }

        /// <summary>
        /// SmartApply stays false, so by default every parameter is written, modified or not.
        /// masterSessionId is static, so constructing any manager resets the id shared by all of
        /// them.
        /// </summary>
        public ConfigurationManager()
        {
            masterSessionId = 0;
            Verify = false;
            VerifyDelay = DefaultParameterVerifyDelay;
            StopOnError = true;
            Diagnostics = new DiagnosticsContainer();
        }

        #endregion

        /// <summary>
        /// Replaces Diagnostics with a new container, so a reference to the previous one held
        /// elsewhere no longer receives messages.
        /// </summary>
        public void Init(bool verify, int verifyDelay, bool stopOnError, bool smartApply)
        {
            Verify = verify;
            VerifyDelay = verifyDelay;
            StopOnError = stopOnError;
            SmartApply = smartApply;
            Diagnostics = new DiagnosticsContainer();
        }

        /// <summary>
        /// Returns false when aborted, when the configuration is empty, or, with StopOnError, on
        /// the first validation, write or verify error. Otherwise it returns true, with any
        /// tolerated errors left in Diagnostics.
        /// </summary>
        public bool ApplyConfiguration(Configuration configuration, Action<int, int> onProgress = null)
        {
            ClearDiagnostics();
            return ApplyConfig(configuration, onProgress);
        }

        public bool ApplyCloneConfiguration(Configuration configuration, RuntimeTarget target, SmartPacket packet, LoadingOperation operation = null, Action<int, int> onProgress = null)
        {
            Configuration config = configuration;
            ClearDiagnostics();
            OnProcess?.Invoke(this, new ProcessInfo(ProcessStatus.BeginApplyingCloneConfig));
            if (packet != null && packet.IsOk)
            {
                OnProcess?.Invoke(this, new ProcessInfo(ProcessStatus.DownloadingPack));
                packet.TryGetBytes(out byte[] binaryPack);
                // A failed download returns before any parameter is written, and its error is
                // already in Diagnostics.
                if (!DownloadBinaryPack(binaryPack, target, operation, onProgress))
                {
                    return false;
                }
                // Creates a new Configuration because the binary download could update the commissioning info
                config = GetUpdatedConfiguration(configuration, target, packet);
                OnProcess?.Invoke(this, new ProcessInfo(ProcessStatus.DownloadedPack));
            }
            // The operation message changes whether or not a pack was downloaded.
            if (operation != null)
                operation.Message = CommissioningStrings.ApplyingCloneCfg;
            return ApplyConfig(config, onProgress);
        }

        /// <summary>
        /// Checks application, then firmware, then bootloader, and stops at the first mismatch. A
        /// configuration without a firmware or bootloader version counts as a mismatch and so needs
        /// a download.
        /// </summary>
        public static bool NeedBinaryDownload(ApplicationInfo configInfo, ApplicationInfo applicationInfo, DeviceInfoData deviceInfo)
        {
            if (NeedBinaryDownload(BinTypes.App, configInfo, applicationInfo, deviceInfo))
            {
                return true;
            }

            if (NeedBinaryDownload(BinTypes.Fw, configInfo, applicationInfo, deviceInfo))
            {
                return true;
            }

            if (NeedBinaryDownload(BinTypes.Boot, configInfo, applicationInfo, deviceInfo))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same order, but the device versions come from a DevVer and are formatted through
        /// DevVer.Format before comparison.
        /// </summary>
        public static bool NeedBinaryDownload(ApplicationInfo configInfo, ApplicationInfo deviceInfo, DevVer deviceVer)
        {
            if (NeedBinaryDownload(BinTypes.App, configInfo, deviceInfo, deviceVer))
            {
                return true;
            }

            if (NeedBinaryDownload(BinTypes.Fw, configInfo, deviceInfo, deviceVer))
            {
                return true;
            }

            if (NeedBinaryDownload(BinTypes.Boot, configInfo, deviceInfo, deviceVer))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same order, but it compares against the versions recorded in the pack's firmware and
        /// bootloader file infos rather than against the device.
        /// </summary>
        public static bool NeedBinaryDownload(ApplicationInfo configInfo, ApplicationInfo deviceInfo, BinaryFileInfo packFwInfo, BinaryFileInfo packBootInfo)
        {
            if (NeedBinaryDownload(BinTypes.App, configInfo, deviceInfo, packFwInfo, packBootInfo))
            {
                return true;
            }

            if (NeedBinaryDownload(BinTypes.Fw, configInfo, deviceInfo, packFwInfo, packBootInfo))
            {
                return true;
            }

            if (NeedBinaryDownload(BinTypes.Boot, configInfo, deviceInfo, packFwInfo, packBootInfo))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Any BinTypes value other than App, Fw and Boot never asks for a download.
        /// </summary>
        public static bool NeedBinaryDownload(BinTypes type, ApplicationInfo configInfo, ApplicationInfo packInfo, BinaryFileInfo packFwInfo, BinaryFileInfo packBootInfo)
        {
            switch (type)
            {
                case BinTypes.App:
                    return !MatchApp(configInfo, packInfo);
                case BinTypes.Fw:
                    return !MatchFwVer(configInfo, BinaryFileInfo.FormatVersion(packFwInfo.Version));
                case BinTypes.Boot:
                    return !MatchBootVer(configInfo, BinaryFileInfo.FormatVersion(packBootInfo.Version));
                default:
                    return false;
            }
        }

        public static bool NeedBinaryDownload(BinTypes type, ApplicationInfo configInfo, ApplicationInfo applicationInfo, DeviceInfoData deviceInfo)
        {
            switch (type)
            {
                case BinTypes.App:
                    return !MatchApp(configInfo, applicationInfo);
                case BinTypes.Fw:
                    return !MatchFwVer(configInfo, deviceInfo.FirmwareVersion);
                case BinTypes.Boot:
                    return !MatchBootVer(configInfo, deviceInfo.BootloaderVersion);
                default:
                    return false;
            }
        }

        public static bool NeedBinaryDownload(BinTypes type, ApplicationInfo configInfo, ApplicationInfo deviceInfo, DevVer deviceVer)
        {
            switch (type)
            {
                case BinTypes.App:
                    return !MatchApp(configInfo, deviceInfo);
                case BinTypes.Fw:
                    return !MatchFwVer(configInfo, deviceVer);
                case BinTypes.Boot:
                    return !MatchBootVer(configInfo, deviceVer);
                default:
                    return false;
            }
        }

        public static bool MatchBootVer(ApplicationInfo configInfo, DevVer deviceVer)
        {
            return MatchBootVer(configInfo, DevVer.Format(deviceVer.Bootloader));
        }

        /// <summary>
        /// Both sides go through Version.Parse, so "01.2" equals "1.2", but "1.2" does not equal
        /// "1.2.0": the build part is -1 in one and 0 in the other. A null or unparsable bootVer
        /// throws.
        /// </summary>
        public static bool MatchBootVer(ApplicationInfo configInfo, string bootVer)
        {
            if (configInfo.BootloaderVersion == null) return false;
            return Version.Parse(configInfo.BootloaderVersion) == Version.Parse(bootVer);
        }

        public static bool MatchFwVer(ApplicationInfo configInfo, DevVer deviceVer)
        {
            return MatchFwVer(configInfo, DevVer.Format(deviceVer.Firmware));
        }

        /// <summary>
        /// Same parsing rules as MatchBootVer: a configuration without a firmware version never
        /// matches, and a device string that Version.Parse rejects throws.
        /// </summary>
        public static bool MatchFwVer(ApplicationInfo configInfo, string fwVer)
        {
            if (configInfo.FirmwareVersion == null) return false;
            return Version.Parse(configInfo.FirmwareVersion) == Version.Parse(fwVer);
        }

        /// <summary>
        /// All four fields must be equal, so a differing CRC alone is enough to require an
        /// application download.
        /// </summary>
        public static bool MatchApp(ApplicationInfo configInfo, ApplicationInfo deviceInfo)
        {
            return configInfo.Name == deviceInfo.Name && configInfo.Guid == deviceInfo.Guid && configInfo.Crc == deviceInfo.Crc && configInfo.Version == deviceInfo.Version;
        }

        #region PRIVATE METHODS

        /// <summary>
        /// Shared by every manager. GetSegmentAddress compares it with the master's session id to
        /// decide whether memory info must be refreshed.
        /// </summary>
        private static ushort masterSessionId;

        /// <summary>
        /// A handler can cancel only here, by setting Abort on the first ProcessInfo. Nothing is
        /// written in that case.
        /// </summary>
        private bool ApplyConfig(Configuration configuration, Action<int, int> onProgress = null)
        {
            var processInfo = new ProcessInfo(ProcessStatus.BeginApplyingConfig);
            OnProcess?.Invoke(this, processInfo);
            if (processInfo.Abort)
            {
                Diagnostics.AddMessage(CommissioningStrings.ApplyConfigAborted);
                return false;
            }
            // An empty parameter list fails with a message rather than succeeding with nothing
            // written.
            if (configuration.Parameters == null || configuration.Parameters.Count() == 0)
            {
                Diagnostics.AddMessage(CommissioningStrings.TheConfigurationIsEmpty);
                return false;
            }
            var parametersToWrite = new TupleList<Parameter, ValueUnion>();
            // With SmartApply, unmodified parameters are skipped entirely, so they are neither
            // validated nor written.
            foreach (var parameter in configuration.Parameters.Where(parameter => parameter.IsModified || !SmartApply))
            {
                // Validity is the error recorded for Value. Failing parameters are reported with
                // their text, name and data kind, and are left out of the write list.
                var errStr = parameter.GetPropertyError(nameof(ConfigurationParameter.Value));
                if (string.IsNullOrEmpty(errStr))
                {
                    parametersToWrite.Add(parameter.Parameter, parameter.ValueUnion.Value);
                }
                else
                {
                    var err = string.Format(CommissioningStrings.ErrorDataKindMismatch_0_1_2, parameter.Value, parameter.Name, parameter.DataKind);
                    err += " " + errStr;
                    Diagnostics.AddError(err, parameter.Name);
                }
            }
            // Validation errors block all writes only when StopOnError is set. Otherwise the valid
            // parameters are still written, and the collected errors later turn success into the
            // with-warnings outcome.
            if (Diagnostics.HasErrors && StopOnError)
            {
                Diagnostics.AddMessage(CommissioningStrings.UnableToApplyConfiguration);
                return false;
            }
            OnProcess?.Invoke(this, new ProcessInfo(ProcessStatus.WritingParameters));
            if (WriteParametersToDevice(parametersToWrite, onProgress))
            {
                if (Diagnostics.HasErrorsOrWarnings)
                {
                    Diagnostics.AddMessage(CommissioningStrings.ConfigurationAppliedWithWarnings);
                    OnProcess?.Invoke(this, new ProcessInfo(ProcessStatus.ConfigurationAppliedWithWarning));
                }
                else
                {
                    Diagnostics.AddMessage(CommissioningStrings.ConfigurationApplied);
                    OnProcess?.Invoke(this, new ProcessInfo(ProcessStatus.ConfigurationAppliedSuccessfully));
                }
                return true;
            }
            Diagnostics.AddMessage(CommissioningStrings.ConfigurationAppliedFailed);
            OnProcess?.Invoke(this, new ProcessInfo(ProcessStatus.ConfigurationNotAppliedSuccessfully));
            return false;
        }

        /// <summary>
        /// Builds a new workspace from the pack's commissioning info and reloads the saved
        /// configuration into it. Each parameter named in the "Parameters" layout gets a new watch
        /// on the target. Names that the configuration lacks are skipped, and without that layout
        /// no watch is set.
        /// </summary>
        private Configuration GetUpdatedConfiguration(Configuration configuration, RuntimeTarget target, SmartPacket packet)
        {
            Configuration result;
            var info = packet.TryGetCommissioningInfo();
            var workspace = new Workspace();
            workspace.Load(WorkspaceConverter.ToWorkspaceData(info));
            result = new Configuration(configuration.Save(), workspace);
            var layout = info.GetLayout("Parameters");
            if (layout != null)
            {
                foreach (var layoutInfo in layout.Parameters)
                {
                    var par = result.GetParameter(layoutInfo.Name);
                    if (par != null)
                        par.Watch = new ParameterWatch(target, par.Data, layoutInfo);
                }
            }
            return result;
        }

        private void ClearDiagnostics()
        {
            Diagnostics.Clear();
        }

        /// <summary>
        /// A write succeeds only if the parameter has a watch and Watch.Write returns true. A
        /// failure is logged here only when Verify is off. With StopOnError, the first failure
        /// returns false at once, without further progress or verification.
        /// </summary>
        private bool WriteParametersToDevice(TupleList<Parameter, ValueUnion> parametersToWrite, Action<int, int> onProgress = null)
        {
            foreach (var tuple in parametersToWrite)
            {
                var parameter = tuple.Item1;
                var value = tuple.Item2;
                if (parameter.Watch != null && parameter.Watch.Write(value))
                {
                    ApplyingValue?.Invoke(this, new ApplyingValueEventArgs(parameter, value));
                }
                else
                {
                    if (!Verify)
                    {
                        var err = string.Format(CommissioningStrings.UnableToSetParameter_0, parameter.Name);
                        Diagnostics.AddError(err, parameter.Name, null, parameter.Value);
                    }
                    if (StopOnError)
                    {
                        return false;
                    }
                }
                // Reports the tuple's position against the list size, so the third of 10 reports
                // (3, 10).
                onProgress?.Invoke(parametersToWrite.IndexOf(tuple) + 1, parametersToWrite.Count());
            }
            var result = true;
            // Verification starts only after every parameter has been attempted, and its result
            // replaces the write result.
            if (Verify)
            {
                result = VerifyParametersToDevice(parametersToWrite, onProgress);
            }
            return result;
        }

        private bool VerifyParametersToDevice(TupleList<Parameter, ValueUnion> parametersToVerify, Action<int, int> onProgress = null)
        {
            OnProcess?.Invoke(this, new ProcessInfo(ProcessStatus.VerifyingParameters));
            Diagnostics.AddMessage(string.Format(CommissioningStrings.WaitingBeforeVerify_0, VerifyDelay));
            // The default of 5 gives 5000 ms before the first read.
            TaskUtils.Delay(VerifyDelay * 1000);
            var progress = 0;
            var progressTotal = parametersToVerify.Count;
            foreach (var tuple in parametersToVerify)
            {
                var parameter = tuple.Item1;
                var value = tuple.Item2;
                // A failed read is an error whatever Verify is set to. A successful read is stored
                // as SavedValue before comparing, which feeds the saved-value tracking of wrapping
                // configuration parameters.
                if (!parameter.ReadWatchValue(out ValueUnion? valueAssumed))
                {
                    Diagnostics.AddError(string.Format(CommissioningStrings.UnableToGetParameter_0, parameter.Name), parameter.Name);
                    if (StopOnError) return false;
                }
                else
                {
                    parameter.SavedValue = valueAssumed;
                    if (!value.Equals(valueAssumed))
                    {
                        // Both the expected and the read value are rendered as text using the
                        // parameter's data kind. A read that returned no value is passed as null.
                        var valueAssumedStr = valueAssumed.HasValue ? valueAssumed.Value.ToText(parameter.DataKind) : null;
                        var err = string.Format(CommissioningStrings.ParameterNotAssumeExpected_0_1_2_3, parameter.Name, value.ToText(parameter.DataKind), VerifyDelay, valueAssumedStr);
                        Diagnostics.AddError(err, parameter.Name, null, value.ToText(parameter.DataKind));
                        if (StopOnError) return false;
                    }
                }
                // Progress restarts at 1 for the verify pass, so the same callback sees the count
                // rise to the total twice.
                progress++;
                onProgress?.Invoke(progress, progressTotal);
            }
            return true;
        }

        /// <summary>
        /// Announces a disconnect and then a connect of the target through the messenger before
        /// downloading. The progress callback keeps the amount reported while erasing and uses it
        /// as the total for each written block: erasing 4096 and then writing 1024 reports (1024,
        /// 4096). Warnings reach Diagnostics even when the download fails. Only an empty error
        /// string counts as success and is followed by Synchronize.
        /// </summary>
        private bool DownloadBinaryPack(byte[] binaryPack, RuntimeTarget target, LoadingOperation operation = null, Action<int, int> onProgress = null)
        {
            var warnings = new List<string>();
            var tempTotal = 0;
            Messenger.Instance.Send(new TargetMessage(TargetOperation.Disconnecting, target));
            Messenger.Instance.Send(new TargetMessage(TargetOperation.Connected, target));
            var err = target.FullDownloadSmart(binaryPack, operation, (warning) => warnings.Add(warning), (info) =>
            {
                switch (info.Status)
                {
                    case DownloadStatus.Erasing:
                        tempTotal = info.Amount;
                        break;
                    case DownloadStatus.WritingDataBlock:
                        onProgress?.Invoke(info.Amount, tempTotal);
                        break;
                }
                return false;
            });
            warnings.ForEach(w => Diagnostics.AddMessage(w));
            if (!string.IsNullOrEmpty(err))
            {
                Diagnostics.AddError(err);
                return false;
            }
            target.Synchronize();
            return true;
        }

        /// <summary>
        /// The address is the segment base plus the layout offset, raised by 1 for SINT and 2 for
        /// INT. A base of 0x1000 with offset 8 gives 0x1009 for a SINT. Other data kinds keep the
        /// offset unchanged.
        /// </summary>
        public static uint GetAddress(ParameterInfo parInfo, ParameterLayoutInfo layoutInfo, ICommMaster master)
        {
            var address = GetSegmentAddress(layoutInfo.Segment, master) + layoutInfo.Offset;
            if (parInfo.DataKind == DataKind.SINT)
                address += 1;
            if (parInfo.DataKind == DataKind.INT)
                address += 2;
            return address;
        }

        /// <summary>
        /// Memory info is reloaded only when the master's session id differs from the stored one.
        /// The addresses are then read from master.MemoryInfo.
        /// </summary>
        public static uint GetSegmentAddress(SegmentKind segment, ICommMaster master)
        {
            if (master.SessionID != masterSessionId)
            {
                master.GetMemoryInfo();
            }
            return GetSegmentAddress(master.MemoryInfo, segment);
        }

        /// <summary>
        /// Segment kinds not listed map to address 0.
        /// </summary>
        public static uint GetSegmentAddress(MemoryInfo memoryInfo, SegmentKind segment)
        {
            switch (segment)
            {
                case SegmentKind.Constant:
                    return memoryInfo.ConstantAddress;
                case SegmentKind.Global:
                    return memoryInfo.GlobalAddress;
                case SegmentKind.Input:
                    return memoryInfo.InputAddress;
                case SegmentKind.Memory:
                    return memoryInfo.MemoryAddress;
                case SegmentKind.Output:
                    return memoryInfo.OutputAddress;
                case SegmentKind.Retentive:
                    return memoryInfo.RetainAddress;
            }
            return 0;
        }

        #endregion

        #region TYPES

        public class ProcessInfo
        {
            public string Message { get; set; }

            public ProcessStatus Status { get; set; }

            /// <summary>
            /// Read back only after the BeginApplyingConfig stage, where true stops the apply
            /// before any write.
            /// </summary>
            public bool Abort { get; set; }

            public ProcessInfo(ProcessStatus Status)
            {
                this.Status = Status;
            }
        }

        public class ApplyingValueEventArgs : EventArgs
        {
            public Parameter Parameter { get; }

            public ValueUnion ValueUnion { get; }

            public ApplyingValueEventArgs(Parameter parameter, ValueUnion valueUnion)
            {
                Parameter = parameter;
                this.ValueUnion = valueUnion;
            }

        }

        /// <summary>
        /// Start, End and Error reuse values of existing members, so a switch on this enum cannot
        /// have cases for both names. Abort is one past DownloadedPack, a value no other member
        /// has.
        /// </summary>
        public enum ProcessStatus
        {
            BeginApplyingConfig,
            WritingParameters,
            VerifyingParameters,
            ConfigurationAppliedWithWarning,
            ConfigurationAppliedSuccessfully,
            ConfigurationNotAppliedSuccessfully,
            BeginApplyingCloneConfig,
            DownloadingPack,
            DownloadedPack,
            Start = BeginApplyingConfig,
            End = ConfigurationAppliedSuccessfully,
            Abort = DownloadedPack + 1,
            Error = ConfigurationNotAppliedSuccessfully
        }

        public enum BinTypes
        {
            App,
            Fw,
            Boot
        }

        #endregion
    }
}
