using ObvaVex.Components.Services;
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Commissioning.Mobile.Welsalia;
using ObvaVex.Commissioning.Mobile.CpcoWeb;
using ObvaVex.Commissioning.Mobile.DataModels;
using ObvaVex.Commissioning.Mobile.DataModels.NFC;
using ObvaVex.Commissioning.Mobile.Http;
using ObvaVex.Commissioning.Mobile.Legacy;
using ObvaVex.Commissioning.Mobile.Modbus;
using ObvaVex.Commissioning.Mobile.NFC;
using ObvaVex.Commissioning.Mobile.Pgdx;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.Services.Contracts;
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using ObvaVex.Commissioning.Mobile.Utils;
using ObvaVex.Commissioning.Resources;
using ObvaVex.Commissioning.Services;
using ObvaVex.Commissioning.Utils;
using ObvaVex.Communication;
using ObvaVex.Communication.CommMasterTypes;
using ObvaVex.Modbus.IO;
using ObvaVex.Targeting;
using ObvaVex.Targeting.BusinessModels;
using ObvaVex.Targeting.DataLogs;
using ObvaVex.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using System.Diagnostics;

using GalaSoft.MvvmLight.Ioc;
using ObvaVex.Commissioning.Mobile;
using ObvaVex.Commissioning.Mobile.Services;
using ObvaVex.Commissioning.ViewModels;
using System.Net.Http;
using System.Net;
using Newtonsoft.Json;
using File2CFHelper;

namespace ObvaVex.Commissioning.Mobile.Services
{
    public partial class MobileWorkspace : WorkspaceDesignerViewModel
    {
        #region Public Methods
        public bool SetBleName(string name)
        {
            bool result = false;

            try
            {
                StopMonitoring();
                result = HttpManager == null ? (Channel as CommChannelBluetoothLE)?.SetDeviceName(name) ?? false : true;
                    
                if (result)
                {
                    BleDeviceName = name;
                    using (var response = WelsaliaAPI.PatchDevice(Convert.ToUInt64(DeviceInfo.SerialNumber, 16), BleDeviceName).Result)
                    {
                        if (response.StatusCode != HttpStatusCode.OK)
                        {
                            Debug.WriteLine($"[{DateTime.UtcNow}] {CommissioningStrings.RemoteUpdateError}");

                            string fileName = PathUtils.Combine(CommissioningConstants.LogQueueDirectory,
                                $"{DateTime.UtcNow:yyyy-MM-dd-HH.mm.ss.fff}_0x{DeviceInfo.SerialNumber}.ini");
                            INIFile file = new INIFile()
                            {
                                Encoding = Encoding.UTF8,
                            };
                            file.Add("HEADER");
                            file.Add("HEADER", "DeviceUUID", DeviceInfo.SerialNumber);
                            file.Add("HEADER", "DeviceName", name);

                            file.Save(fileName);
                        }
                    }
                }
            }
            catch { }
            finally
            {
                StartMonitoring();
            }

            return result;
        }

        public bool? SetBlePassword(Func<string, bool> action)
        {
            if (action == null) return false;

            string password;

            do
            {
                password = DialogService.RequestInput(new DialogInputSettings(Resources.ApplicaStrings.InsertBluetoothPasswordRequest, Resources.ApplicaStrings.Bluetooth, DialogInputType.Default));

                if (password is null)
                {
                    return false;
                }

                if ((Encoding.UTF8.GetBytes(password).Length == 8))
                {
                    return action(password);
                }
                else
                {
                    DialogService.ShowMessage(new DialogMessageSettings(string.Format(Resources.ApplicaStrings.PasswordMustBeOfNCharacters, 8), Resources.ApplicaStrings.Bluetooth));
                }
            }
            while (password != null);

            return default;
        }

        public void UpdateVisibleParameters()
        {
            ProcessParametersOperation();
        }

        public async Task Close(bool navigate = true)
        {
            if (closing)
                return;
            closing = true;

            LoadingOperation operation = new LoadingOperation(ApplicaStrings.PleaseWait, ApplicaStrings.Disconnecting, 0, -1);

            await LoadingService.ExecuteOperationAsync(operation, () =>
            {
                try
                {
                    LegacyManager?.ModbusManager?.StopMonitoring();

                    if (LegacyManager?.ModbusMaster?.Transport != null)
                    {
                        LegacyManager.ModbusMaster.Transport.WriteExecuted -= Transport_WriteExecuted;
                        LastModbusWriteExecutedTime = DateTime.Now;
                    }

                    HttpManager?.StopMonitoring();

                    NfcManager?.Clear();

                    TargetsManager?.ClearTargets();

                    Channel?.Disconnect();

                    OnDisconnect(navigate);
                }
                finally
                {
                    closing = false;
                }
            });
        }

        void OnDisconnect(bool navigate = true)
        {
            CloseWorkspace();

            UIBackgroundColor = null;
            UnsupportedDataTypes = null;
            DeviceInfo = null;
            DataLoaded = false;
            LogsChecked = false;
            Channel = null;
            LegacyTarget = false;
            LegacyAlarmsName = null;
            CommunicationStatus?.UpdateStatus(string.Empty);
            IsKeepAliveActive = false;
            PgdxDeviceName = null;
            WelsaliaPlant = null;
            WelsaliaDeviceName = null;
            BleDeviceName = null;
            MenuTitle = null;
            MenuSubTitle = null;
            CurrentSerialNumber = 0;
            CurrentSlaveIdResponse = null;
            ConnectedDeviceType = DeviceType.NONE;
            ISAIConversionService.Unload();
            IoC.Instance.Resolve<MultistateService>().Unload();

            Disconnected?.Invoke(this, null);
            if (navigate)
            {
                LandingViewModelFactory?.Invoke()?.Appear();
            }
            DebugLogsUtils.Save();
        }

        public bool ShouldShowDataForCurrentDevice()
        {
            if (ApplicationConstants.DataSupport &&
                DeviceInfo != null &&
                ConnectionType != ConnectionType.nfc &&
                File.Exists(PathUtils.Combine(Paths.DataPresentationFolder, Constants.DATA_INI_FILE_NAME)))
            {
                INIFile file = new INIFile(PathUtils.Combine(Paths.DataPresentationFolder, Constants.DATA_INI_FILE_NAME))
                {
                    Encoding = Encoding.UTF8
                };

                return file.Sections.Count() > 0 &&
                    file.Sections.Any(s =>
                    {
                        return !bool.TryParse(file[s].FirstOrDefault(k => k.Item1.ToLower() == "ishidden")?.Item2, out bool isHidden) || !isHidden;
                    });
            }

            return false;
        }

        public void LogNfcHeader(NFCHeader nfcHeader)
        {
            if (nfcHeader == null)
            {
                LoggerTrace.Write("-------------------- connection info - NFC Header --------------------",
                      "nfcHeader is null",
                      "---------- ---------- ---------- ---------- ---------- ----------");
                return;
            }

            LoggerTrace.Write("-------------------- connection info - NFC Header --------------------",
                     "MachineCode = " + nfcHeader.OEMInfoHeader.MachineCode,
                     "OV_MachineCode = " + (nfcHeader.OEMInfoHeader.OvOEMId.IsValid() ? nfcHeader.OEMInfoHeader.OvMachineCode : nfcHeader.OEMInfoHeader.MachineCode),
                     "OemField1 = " + nfcHeader.OEMInfoHeader.OEMField1,
                     "OemField2 = " + nfcHeader.OEMInfoHeader.OEMField2,
                     "OemField3 = " + nfcHeader.OEMInfoHeader.OEMField3,
                     $"OemId = {nfcHeader.OEMInfoHeader.OEMId}",
                     $"OV_OemID = {(nfcHeader.OEMInfoHeader.OvOEMId.IsValid() ? nfcHeader.OEMInfoHeader.OvOEMId : nfcHeader.OEMInfoHeader.OEMId)}",
                     $"ProductionDate = {ObvaVex.Communication.CommUtils.FromDeviceTime(nfcHeader.OEMInfoHeader.OEMProductionDate)}",
                     $"FirmwareVersion = {CommMasterTypes.DevVer.Format(nfcHeader.DeviceInfoNfcHeader.FirmwareVersion)}",
                     $"BootloaderVersion = {CommMasterTypes.DevVer.Format(nfcHeader.DeviceInfoNfcHeader.BootloaderVersion)}",
                     "SerialNumber = " + $"{nfcHeader.DeviceInfoNfcHeader.SerialNumber:X16}",
                     "ProjectVersion = " + nfcHeader.StoneNfcHeader.ProjectVersion,
                     "---------- ---------- ---------- ---------- ---------- ----------");
            var options = new object[] { nfcHeader.GeneralNfcHeader, nfcHeader.StoneNfcHeader, nfcHeader.OEMInfoHeader, nfcHeader.DeviceInfoNfcHeader };


            if (IsVerboseEnabled)
            {
                IoC.Instance.Resolve<IPopupService>().ShowMessage(new DialogMessageSettings(String.Join(Environment.NewLine, options.Select(option =>
                {
                    string details = string.Join(Environment.NewLine, option.GetType().GetProperties().Select(p =>
                    {
                        var v = p.GetValue(option);
                        if (v is byte[])
                        {
                            v = string.Join(" ", (v as byte[]).Select(x => $"{x:X2}"));
                        }
                        if (p.Name != "Lenght" && p.Name != "Type" && p.Name != "Version" && p.Name != "Payload" && p.Name != "SectionType")
                        {
                            return $"{p.Name}: {v}{Environment.NewLine}";
                        }
                        return null;
                    }));
                    var alert = option.GetType().Name + Environment.NewLine + "---------------" + Environment.NewLine + Environment.NewLine + details + Environment.NewLine + "---------------" + Environment.NewLine + Environment.NewLine;
                    DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] Diagnosis: device info:{alert}");
                    return alert;
                })), "Diagnosis: device info")).GetAwaiter().GetResult();
            }
        }

        public void LogSlaveResponse(ModbusReportSlaveResponse slaveIdResponse)
        {
            if (slaveIdResponse == null)
            {
                LoggerTrace.Write("-------------------- connection info - Slave Response --------------------",
                        "slaveIdResponse is null",
                        "---------- ---------- ---------- ---------- ---------- ----------");

                DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {CommissioningStrings.DiagnosisInfo}:Cmd 17 = null");
                DialogService.ShowMessage(new DialogMessageSettings("Cmd 17 = null", CommissioningStrings.DiagnosisInfo));

                return;
            }

            LoggerTrace.Write("-------------------- connection info - Slave Response --------------------",
                      string.Join(" ", slaveIdResponse?.Data.NetworkBytes.Select(x => $"{x:X2}")),
                      "---------- ---------- ---------- ---------- ---------- ----------");

            if (IsVerboseEnabled)
            {
                var alert = Environment.NewLine + Environment.NewLine +
                                $"BASIC INFO" +
                               $"{Environment.NewLine}{nameof(slaveIdResponse.Data.MachineType)}:{slaveIdResponse.Data.MachineType}" +
                               $"{Environment.NewLine}{nameof(slaveIdResponse.Data.FWRelease)}:{slaveIdResponse.Data.FWRelease}" +
                               $"{Environment.NewLine}{nameof(slaveIdResponse.Data.HWCode)}:{slaveIdResponse.Data.HWCode}" +
                               $"{Environment.NewLine}{nameof(slaveIdResponse.Data.ApplicationCode)}:{slaveIdResponse.Data.ApplicationCode}" +
                               $"{Environment.NewLine}{nameof(slaveIdResponse.Data.ApplicationRelease)}:{slaveIdResponse.Data.ApplicationRelease}" +
                               $"{Environment.NewLine}{Environment.NewLine}";

                alert += String.Join(Environment.NewLine, slaveIdResponse.Data.OptionalSections.Select(option =>
                {
                    string details = string.Join(string.Empty, option.GetType().GetProperties().Select(p =>
                    {
                        var v = p.GetValue(option);
                        if (v is byte[])
                        {
                            v = string.Join(" ", (v as byte[]).Select(x => $"{x:X2}"));
                        }
                        if (p.Name != "Lenght" && p.Name != "Type" && p.Name != "Version" && p.Name != "Payload" && p.Name != "SectionType")
                        {
                            return $"{Environment.NewLine}{p.Name}: {v}";
                        }
                        return null;
                    }));
                    return option.GetType().Name.ToUpper() + details + Environment.NewLine;
                }));
                DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] Diagnosis: device info:{alert}");
                IoC.Instance.Resolve<IPopupService>().ShowMessage(new DialogMessageSettings(alert, "Diagnosis: device info")).GetAwaiter().GetResult();
            }
        }

        public void LogRemoteConnection(string oemID, string projectGUID, string version, string machineCode, string plant, string device)
        {
            LoggerTrace.Write("-------------------- connection info - REMOTE --------------------",
                      $" to be added",
                      "---------- ---------- ---------- ---------- ---------- ----------");

            if (IsVerboseEnabled)
            {
                var alert = Environment.NewLine +
                            $"oemID: {oemID}" + Environment.NewLine +
                            $"projectGUID: {projectGUID}" + Environment.NewLine +
                            $"version: {version}" + Environment.NewLine +
                            $"machineCode: {machineCode}" + Environment.NewLine +
                            $"plant: {plant}" + Environment.NewLine +
                            $"device: {device}";
                DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] Diagnosis: device info:{alert}");
                IoC.Instance.Resolve<IPopupService>().ShowMessage(new DialogMessageSettings(alert, "Diagnosis: device info")).GetAwaiter().GetResult();
            }
        }

        public void LogServiceConnection(params string[] serviceData)
        {
            if (serviceData == null)
            {
                LoggerTrace.Write("-------------------- connection info - Service --------------------",
                     "serviceData is null",
                     "---------- ---------- ---------- ---------- ---------- ----------");
                return;
            }

            if (IsVerboseEnabled)
            {
                DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] Diagnosis: device info:{serviceData}");
                IoC.Instance.Resolve<IPopupService>().ShowMessage(new DialogMessageSettings(string.Join(Environment.NewLine, serviceData), "Diagnosis: device info")).GetAwaiter().GetResult();
            }
            LoggerTrace.Write(serviceData);
        }

        public bool LoadWorkspaceNFC(NFCHeader nfcHeader)
        {
            LogNfcHeader(nfcHeader);

            var result = false;
            var operation = new LoadingOperation(CommissioningStrings.CheckingCloudContent, string.Format(CommissioningStrings.LoadWorkspaceTitle, 1, 2), 0, -1);
            
            LoadingService.ExecuteOperation(operation, () =>
            {
                ProjectVersion = nfcHeader.StoneNfcHeader.ProjectVersion;
                Paths.SetProductPath(nfcHeader.OEMInfoHeader.OEMIdString, nfcHeader.StoneNfcHeader.ProductDefinitionGUIDString, ProjectVersion, nfcHeader.OEMInfoHeader.MachineCode);
                PersonalPaths.SetProductPath(nfcHeader.OEMInfoHeader.OEMIdString, nfcHeader.StoneNfcHeader.ProductDefinitionGUIDString, ProjectVersion, nfcHeader.OEMInfoHeader.MachineCode);

                operation.UpdateProgress(1, -1);

                try
                {
                    MachineProfile = DeviceManager.LoadDeviceConfig(true, d => DeviceConfigFound = d);

                    if (MachineProfile == null)
                    {
                        throw new DeviceConfigNotFoundException { NfcHeader = nfcHeader, ProductFullName = System.IO.Path.Combine(nfcHeader.OEMInfoHeader.OEMIdString, nfcHeader.StoneNfcHeader.ProductDefinitionGUIDString, nfcHeader.StoneNfcHeader.ProjectVersion), };
                    }
                }
                catch (Exception ex)
                {
                    if (CommConfig.ChannelType != CommChannelType.DUMMY)
                    {
                        Debug.WriteLine($"[{DateTime.UtcNow}] Diagnosis: error:{ex.Message}");
                        result = false;
                        return;
                    }
                }

                operation.UpdateProgress(2, -1);
                NfcManager.Decryptor = new Decryptor(Paths.CertificateFullPath, nfcHeader.OEMInfoHeader.OemIDObject);

                ConnectionType = ConnectionType.nfc;
                OemInfo = nfcHeader.OEMInfoHeader;
                TargetOemInfo = GetFromOemInfo(OemInfo);
                UserProfileActive = false;
                // The product's workspace, its values read from the tag
                LoadNFCWorkspace(nfcHeader, operation);
                result = true;
            });

            return result;
        }

        public ModbusReportSlaveResponse GetReportSlaveID(ICommChannel channel, byte modbusNode)
        {
            Channel = channel;
            IsConnectionAlive = true;
            CurrentSlaveIdResponse = LegacyManager.GetReportSlaveID(modbusNode);
            LogSlaveResponse(CurrentSlaveIdResponse);

            ConnectedDeviceType = GetCurrentDeviceTypeFromSlaveIdResponse(CurrentSlaveIdResponse);

            return CurrentSlaveIdResponse;
        }

        public ModbusDateTimeResponse GetTime(byte modbusNode)
        {
            ModbusDateTimeResponse result = null;

            if (LegacyTarget)
            {
                StopMonitoring();
                result = LegacyManager.GetDeviceDateTime(modbusNode);
                StartMonitoring();
            }
            else
            {
                CurrentTarget?.Master?.ExectuteSafeProtoAction(() => result = LegacyManager.GetDeviceDateTime(modbusNode));
            }

            return result;
        }

        public DeviceType GetCurrentDeviceTypeFromSlaveIdResponse(ModbusReportSlaveResponse slaveIDResponse)
        {
            if (CurrentSlaveIdResponse != null)
            {
                switch (CurrentSlaveIdResponse.Data.HWCode)
                {
                    case 0x01B2:
                        return DeviceType.ACU;
                    case 0x020D:
                        return DeviceType.BCU;
                    case 0x0227:
                        return DeviceType.HEOS;
                    default:
                        if (CurrentSlaveIdResponse.Data.MachineType == 0x0138)
                        {
                            return DeviceType.CPCO;
                        }
                        if (ConnectedDeviceType == DeviceType.UNKNOWN)
                        {
                            if (CurrentSlaveIdResponse.Data.OptionalSections.Any(option => option.SectionType == OptionalSectionType.v3_pCO))
                            {
                                return DeviceType.PCO;
                            }
                        }
                        break;
                }
            }

            return DeviceType.UNKNOWN;
        }

        public void LoadWorkspaceModbus(ICommChannel channel, bool useDefaultProfile, bool useDelay, bool useCustomModbus, ModbusReportSlaveResponse slaveIDResponse)
        {
            if (slaveIDResponse == null && channel is CommChannelBluetoothLE)
            {
                DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {ApplicaStrings.UnableToLoadWorkspace}");
                DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.UnableToLoadWorkspace));
#pragma warning disable CS4014
                Close(true);
#pragma warning restore CS4014
                return;
            }

            Channel = channel;
            this.useDefaultProfile = useDefaultProfile; this.useDelay = useDelay; this.useCustomModbus = useCustomModbus;
            cts = new CancellationTokenSource();

            if (Channel != null)
            {
                Channel.ConnectionStatusChanged += (s, status) =>
                {
                    switch (status)
                    {
                        case ConnectionStatus.Disconnected:
                            cts.Cancel();
                            Close().ConfigureAwait(false);
                            break;
                    }
                };
            }

            var operation = new LoadingOperation(CommissioningStrings.RetrieveDevInfo, string.Format(CommissioningStrings.LoadWorkspaceTitle, 1, 4), 0, -1);

            LoadingService.ExecuteOperationAsync(operation, () =>
            {
                string tempType = null;

                try
                {
                    ModbusReportSlaveResponse tempSlaveResponse = slaveIDResponse == null
                                                                 ? (this.slaveIDResponse = slaveIDResponse = GetReportSlaveID(channel, 0))
                                                                 : (this.slaveIDResponse = slaveIDResponse = GetReportSlaveID(channel, 0XF1));


                    if (ApplicationConstants.FactoryType == ApplicationType.Rextroller && tempSlaveResponse == null)
                    {
                        ConnectedDeviceType = DeviceType.HEOS;
                        LogSlaveResponse(slaveIDResponse);
                    }

                    // For use old profile
                    if (useDefaultProfile)
                    {
                        switch (ConnectedDeviceType)
                        {
                            case DeviceType.ACU:
                                MachineProfile = new DeviceConfig("EvoA3RCx15B", new Version(2, 0));
                                break;
                            case DeviceType.HEOS:
                                MachineProfile = Profiles.Rextroller;
                                break;
                            case DeviceType.BCU:
                                MachineProfile = new DeviceConfig("EvoD3RCX1H04", new Version(2, 0));
                                break;
                            case DeviceType.PCO:
                                MachineProfile = new DeviceConfig("Vision3RCC130", new Version(2, 0));
                                break;
                            default:
                                throw new DeviceConfigNotFoundException()
                                {
                                    CodeNums = new[] { slaveIDResponse.SlaveIdentifier },
                                    BootloaderVersion = slaveIDResponse.Data.FWRelease,
                                    FirmwareVersion = slaveIDResponse.Data.ApplicationRelease,
                                    HardwareCode = slaveIDResponse.Data.HWCode,
                                };
                        }

                        switch (MachineProfile?.ProductName)
                        {
                            case "Profile_Vision4_V1":
                                ConnectedDeviceType = DeviceType.PCOnano;
                                break;
                        }
                        return;
                    }

                    operation.UpdateProgress(1, -1);                   
                   
                    MachineProfile = DeviceManager.LoadDeviceConfig(false);

                    if (MachineProfile == null)
                    {
                        uint appCode;
                        uint hwCode;

                        if (ApplicationConstants.ProfilesLibrary == ProfilesLibrary.AC)
                        {
                            appCode = useCustomModbus ? ApplicationCode.ACU101 : ApplicationCode.App_ACU;
                            hwCode = useCustomModbus ? HardwareCode.ACU101 : HardwareCode.ACU;

                            CurrentSerialNumber = Convert.ToUInt64(slaveIDResponse.SerialNumber, 16);



                        }
                        else
                        {
                            appCode = useCustomModbus ? ApplicationCode.BCU100 : ApplicationCode.App_BCU;
                            hwCode = useCustomModbus ? HardwareCode.BCU100 : HardwareCode.BCU;

                            CurrentSerialNumber = ApplicationConstants.GlycolForceReportSerialNumber > 0 ?
                                ApplicationConstants.GlycolForceReportSerialNumber : Convert.ToUInt64(slaveIDResponse != null && !string.IsNullOrWhiteSpace(slaveIDResponse.SerialNumber) ? slaveIDResponse?.SerialNumber : slaveIDResponse?.Data.APMFamilyCode + slaveIDResponse?.Data.APMProgKey, 16);
                        }

                        throw new DeviceConfigNotFoundException
                        {
                            CodeNums = new uint[] { appCode, hwCode },
                            BootloaderVersion = slaveIDResponse.Data.FWRelease,
                            FirmwareVersion = slaveIDResponse.Data.ApplicationRelease,
                            HardwareCode = slaveIDResponse.Data.HWCode,
                        };
                    }

                    operation.UpdateProgress(2, -1);

                    if (ApplicationConstants.ShowReaderPassword && !Target.UserLoginDocument.ReaderPasswordsRead.IsReaderPasswordSet)
                    {
                        if (cts != null)
                        {
                            cts.Cancel();
                        }

                        throw new MissingReaderPasswordException();
                    }

                    if (!useDelay)
                    {
                        MachineProfile.ModbusParameters.MinCycleDelay = 0;
                    }

                    if (slaveIDResponse.Data.OptionalSections.Count() == 0)
                    {

                        this.ConnectedDeviceType = slaveIDResponse.Data.HWCode == 434 ? DeviceType.ACU : DeviceType.BCU;

                        switch (this.ConnectedDeviceType)
                        {
                            case DeviceType.ACU:
                                this.CurrentSerialNumber = Convert.ToUInt64(slaveIDResponse.Data.APMFamilyCode + slaveIDResponse.Data.APMProgKey, 16);
                                break;
                            case DeviceType.BCU:
                                this.CurrentSerialNumber = ApplicationConstants.GlycolForceReportSerialNumber > 0 ? ApplicationConstants.GlycolForceReportSerialNumber
                                                                 : Convert.ToUInt64(slaveIDResponse != null && !string.IsNullOrWhiteSpace(slaveIDResponse.SerialNumber)
                                                                   ? slaveIDResponse.SerialNumber
                                                                   : slaveIDResponse?.Data.APMFamilyCode + slaveIDResponse?.Data.APMProgKey, 16);
                                const int modbusError = 0x85F;
                                if (slaveIDResponse.Data.HWCode < 0x20D || (slaveIDResponse.Data.HWCode == modbusError && slaveIDResponse.Data.FWRelease < 2))
                                {
                                    this.CurrentSerialNumber = Convert.ToUInt64(slaveIDResponse.Data.APMFamilyCode + slaveIDResponse.Data.APMProgKey, 16);
                                }
                                break;
                        }
                    }

                    if (MachineProfile.ModelGuid.IsValid())
                    {
                        if (ConnectedDeviceType == DeviceType.PCO || ConnectedDeviceType == DeviceType.PCOnano)
                        {
                            MachineProfile.ModelGuid = Guid.Parse("0c922044-3ebd-46ba-8d04-2b23f7daea44");
                        }
                        else if (ConnectedDeviceType == DeviceType.PCOmidi)
                        {
                            MachineProfile.ModelGuid = Guid.Parse("ABD5EC08-D8DD-48BD-A7E9-ABAD29A6A343");
                        }

                        TargetModels = Profiles.GetTargetModelsFromMachineProfile(MachineProfile);

                        var target = TargetModels.FirstOrDefault(t => t.ID == MachineProfile.ModelGuid);

                        if (target != null)
                        {
                            ProjectTarget = target;
                        }
                    }

                    // The device is known: its workspace is loaded (Workspace_Load)
                    LoadWorkspaceFromTargetAsync(CurrentTarget);
                }
                catch (Exception e)
                {
                    if (e is DeviceConfigNotFoundException)
                    {
                        ConnectedDeviceType = tempType != null
                                             ? (Convert.ToInt32(tempType) == 434
                                               ? DeviceType.ACU
                                               : DeviceType.BCU)
                                             : ConnectedDeviceType;

                        throw;
                    }

                    DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] Diagnosis: error: {e}");
                    Close(false).ConfigureAwait(false);
#if DEBUG
                    throw new DeviceConfigNotFoundException()
                    {
                        CodeNums = new uint[] { 0x120, 0x1B2 }
                    };
#endif
                }
            });
        }

        public AlarmDataLog RetrieveLegacyAlarmsHistory(LoadingOperation operation)
        {
            StopMonitoring();

            var time = LegacyManager.GetDeviceDateTime(CurrentSlaveIdResponse.SlaveAddress);
            var logs = new DeviceLogs(CurrentCommissioningInfo, time == null ? DateTime.UtcNow : System.DateTime.Parse(new string(time?.MessageFrame.Slice(3, (int)time.ByteCount).Select(b => (char)b).ToArray())).ToUniversalTime());
            var offset = 0u;

            if (!string.IsNullOrWhiteSpace(HandleReadLegacyAlarmsLogData(offset, 40, out byte[] headerBuffer)))
            {
                return null;
            }

            var header = CompressionHeader.Parse(headerBuffer);

            if (header == null || header.CompressionType != (ushort)ObvaVex.Compression.CompressionType.None)
            {
                return null;
            }
            else
            {
                offset += 40;
                logs.RetrieveLogs(HandleReadLegacyAlarmsLogData, offset, false, 0, null);
                StartMonitoring();

                return logs?.Logs?.FirstOrDefault(x => x is AlarmDataLog) as AlarmDataLog;
            }
        }

        public void LoadWorkspaceWelsalia(string oemID, string projectGUID, string version, string machineCode, ParameterInfo[] parametersInfo, LanguageData[] metricsLanguages, string token, string tenant, string user, string password, string plant, string device)
        {
            LogRemoteConnection(oemID, projectGUID, version, machineCode, plant, device);

            HttpManager = new WelsaliaManager(token, tenant, plant, device);

            WelsaliaDeviceName = device;
            WelsaliaPlant = plant;

            LoadWorkspaceHttp(oemID, projectGUID, version, machineCode, parametersInfo, metricsLanguages, parameterInfo => new WelsaliaWatch(HttpManager, parameterInfo));
        }

        public void LoadWorkspacePgdx(String oemID, String projectGUID, String version, String machineCode, ParameterInfo[] parametersInfo, LanguageData[] metricsLanguages, String token, String ip)
        {
            HttpManager = new PgdxManager(token, ip);
            HttpManager.OnStartMonitoring = () => _ = PgdxApi.ActivateGroup(ip, token, "AppGrp").Result;
            HttpManager.OnStopMonitoring = () =>
            {
                _ = PgdxApi.DeactivateGroup(ip, token, "AppGrp").Result;
                _ = PgdxApi.Logout(ip).Result;
            };

            LoadWorkspaceHttp(oemID, projectGUID, version, machineCode, parametersInfo, metricsLanguages, parameterInfo => new PgdxWatch(HttpManager, parameterInfo));
        }

        public void LoadWorkspaceCpcoWeb(String oemID, String projectGUID, String version, String machineCode, String[] parametersNames, String ip, IList<string> serviceTxt)
        {
            HttpManager = new CpcoWebManager(ip);

            DeviceInfo = new DeviceInfoData
            {
                FirmwareVersion = string.Empty,
                BootloaderVersion = string.Empty,
            };

            ProjectVersion = version;
            Paths.SetProductPath(oemID, projectGUID, ProjectVersion, machineCode);
            PersonalPaths.SetProductPath(oemID, projectGUID, ProjectVersion, machineCode);

            TargetOemInfo = new OemInfo
            {
                MachineCode = machineCode,
                OemId = new Guid(oemID),
                OV_MachineCode = serviceTxt.FirstOrDefault(s => s.StartsWith("OV_MachineCode"))?.Split('=')[1] ?? String.Empty,
                OV_OemID = Guid.TryParse(serviceTxt.FirstOrDefault(s => s.StartsWith("OV_OemId"))?.Split('=')[1], out Guid ovOemId) ? ovOemId : Guid.Empty,
            };

            LoadWorkspaceHttp(oemID, projectGUID, version, machineCode, null, null, parameterInfo => new CpcoWebWatch(HttpManager, parameterInfo), parametersNames);
        }
        #endregion

    }
}
