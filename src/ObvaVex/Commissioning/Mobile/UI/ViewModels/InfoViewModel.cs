/*
 * Builds two lists of label/value rows for an information screen, one about the connected device
 * and one about the application, and switches between them by page index. The constructor reads
 * values from MobileWorkspace and from services resolved through IoC. Every row goes through
 * AddInfo, which drops rows whose key is blank or which have neither a value nor a click action.
 * The device date and WebView rows are added inside dispatcher callbacks, so their position in the
 * lists depends on when those callbacks run. OnChangePage stores the index, sets PageTitle and
 * raises notifications for both selection flags.
 */
using ObvaVex.Commissioning.Mobile.Modbus;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.Services;
using ObvaVex.Commissioning.Mobile.Services.Contracts;
using ObvaVex.Commissioning.Utils;
using ObvaVex.Components;
using ObvaVex.Components.Commands;
using ObvaVex.Components.Services;
using ObvaVex.Components.ViewModels;
using ObvaVex.Mobile.Contracts;
using ObvaVex.Utils;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Input;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    public class InfoViewModel : Commissioning.Mobile.ViewModels.BaseClasses.BaseMobileNavigableViewModel
    {
        private ICommand cmdChangePage;
        private int PageIndex { get; set; }

        /// <summary>
        /// Fixed page indices: 0 is the application list and 1 is the device list.
        /// </summary>
        public int AppPageIndex { get { return 0; } }
        public int DevicePageIndex { get { return 1; } }

        public bool IsDeviceInfoVisible { get { return DeviceInfos.Count > 0; } }

        public bool IsApplicaInfoSelected { get { return PageIndex == AppPageIndex; } }
        public bool IsDeviceInfoSelected { get { return PageIndex == DevicePageIndex; } }

        public ICommand ChangePage
        {
            // The command is created on the first read and reused afterwards; its int parameter is
            // passed straight to OnChangePage.
            get { return cmdChangePage ?? (cmdChangePage = new DelegateCommand<int>(OnChangePage)); }
        }

        public ObservableCollection<InfoAdapter> ApplicaInfos { get; set; } = new ObservableCollection<InfoAdapter>();
        public ObservableCollection<InfoAdapter> DeviceInfos { get; set; } = new ObservableCollection<InfoAdapter>();

        public InfoViewModel()
        {
            //Device infos
            AddDeviceInfo(ApplicaStrings.Plant, MobileWorkspace.WelsaliaPlant);
            // Three sources share the DeviceName label; each row appears only when its own value
            // is non-blank.
            AddDeviceInfo(ApplicaStrings.DeviceName, MobileWorkspace.WelsaliaDeviceName);
            AddDeviceInfo(ApplicaStrings.DeviceName, MobileWorkspace.PgdxDeviceName);
            AddDeviceInfo(ApplicaStrings.DeviceName, MobileWorkspace.BleDeviceName);
            AddDeviceInfo(ApplicaStrings.SerialNumberAcu, MobileWorkspace.DeviceInfo?.SerialNumber);
            AddDeviceInfo($"{ApplicaStrings.OemField} 1", MobileWorkspace.TargetOemInfo.OemField1);
            AddDeviceInfo($"{ApplicaStrings.OemField} 2", MobileWorkspace.TargetOemInfo.OemField2);
            AddDeviceInfo($"{ApplicaStrings.OemField} 3", MobileWorkspace.TargetOemInfo.OemField3);
            AddDeviceInfo($"{ApplicaStrings.BootVersion}", MobileWorkspace.DeviceInfo?.BootloaderVersion);
            AddDeviceInfo($"{ApplicaStrings.AFirmwareVersion}", MobileWorkspace.DeviceInfo?.FirmwareVersion);
            // The label depends on the device firmware row. For example, when
            // DeviceInfo.FirmwareVersion is null or blank, the workspace version is shown as
            // Version; otherwise it is shown as BFirmwareVersion, next to the AFirmwareVersion
            // row.
            AddDeviceInfo(string.IsNullOrWhiteSpace(MobileWorkspace.DeviceInfo?.FirmwareVersion) ? ApplicaStrings.Version : ApplicaStrings.BFirmwareVersion, MobileWorkspace.Workspace?.Info?.Version);
            // OV_MachineCode is used when OV_OemID.IsValid() returns true; otherwise MachineCode
            // is used.
            AddDeviceInfo($"{ApplicaStrings.MachineType}", MobileWorkspace.TargetOemInfo.OV_OemID.IsValid() ? MobileWorkspace.TargetOemInfo.OV_MachineCode : MobileWorkspace.TargetOemInfo.MachineCode);
            AddDeviceInfo($"{ApplicaStrings.MeaningfulName}", MobileWorkspace.ProductManifest?.PackageMeaningufulName);
            AddDeviceInfo($"{ApplicaStrings.BLEManufacturer}", MobileWorkspace.BLEDeviceInformation?.ManufacturerNameString);
            AddDeviceInfo($"{ApplicaStrings.BLEModel}", MobileWorkspace.BLEDeviceInformation?.ModelNumberString);
            AddDeviceInfo($"{ApplicaStrings.BLESerial}", MobileWorkspace.BLEDeviceInformation?.SerialNumberString);
            AddDeviceInfo($"{ApplicaStrings.BLEHardware}", MobileWorkspace.BLEDeviceInformation?.HardwareRevisionString);
            AddDeviceInfo($"{ApplicaStrings.BLEFirmware}", MobileWorkspace.BLEDeviceInformation?.FirmwareRevisionString);
            // DateTime.MinValue counts as no production date and gives null, so the row is
            // dropped. If DefaultThreadCurrentUICulture is null, the "g" format falls back to the
            // current culture.
            AddDeviceInfo($"{ApplicaStrings.ProductionDate}", MobileWorkspace.TargetOemInfo.ProductionDate != DateTime.MinValue ? MobileWorkspace.TargetOemInfo.ProductionDate.ToString("g", CultureInfo.DefaultThreadCurrentUICulture) : null);

            // When the active profile supports it, the date is read directly. Otherwise the time
            // is fetched inside TaskUtils.DoAction and the row is added through the UI dispatcher.
            if (MobileWorkspace.CanGetTime(MobileWorkspace.ActiveProfile))
            {
                var deviceDate = MobileWorkspace.GetDate(MobileWorkspace.ActiveProfile);
                AddDeviceInfo($"{ApplicaStrings.DeviceDate}", deviceDate.HasValue ? deviceDate.Value.ToString(DateUtils.DateTimeFormat) : null);
            }
            else
                TaskUtils.DoAction(() =>
                {
                    // Slave address 1 is used when there is no current slave id response.
                    var cmd69response = MobileWorkspace.GetTime(MobileWorkspace.CurrentSlaveIdResponse?.SlaveAddress ?? (byte)1);
                    // The frame bytes after the first three, ByteCount of them, are turned into
                    // characters one per byte and parsed as a date. A null response gives an empty
                    // string, which fails TryParse, so no row is added.
                    IoC.Instance.Resolve<IDispatcherService>().ExecuteOnUiThread(() => { AddDeviceInfo($"{ApplicaStrings.DeviceDate}", DateTime.TryParse(new string(cmd69response?.MessageFrame.Slice(3, (int)cmd69response.ByteCount).Select(b => (char)b).ToArray()), out var deviceTime) ? deviceTime.ToString(DateUtils.DateTimeFormat) : null); });
                });

            //Application infos
            AddApplicationInfo(ApplicaStrings.Version, IoC.Instance.Resolve<IPlatformService>().AssemblyVersion);
            // The WebView row is added only when both its name and its version are non-null.
            IoC.Instance.Resolve<IDispatcherService>().ExecuteOnUiThread(() =>
            {
                var info = IoC.Instance.Resolve<IWebViewInfo>()?.GetCurrent();
                if (info?.Name != null && info?.Version != null)
                    AddApplicationInfo($"WebView", $"{info?.Name} ({info?.Version})");
            });
            AddApplicationInfo($"{ApplicaStrings.Device}", IoC.Instance.Resolve<IIdiomService>()?.GetTargetIdiom().ToString());
            // The Credits row has an empty value but is kept because it has a click action.
            AddApplicationInfo(Components.Resources.ComponentsStrings.Credits, string.Empty, () => { IoC.Instance.Resolve<CreditsViewModel>()?.Appear(); });

            if (ApplicationConstants.AdditionalInfos.Count > 0)
            {
                foreach (var (Title, Description) in ApplicationConstants.AdditionalInfos)
                {
                    // Title and Description are delegates, so they are invoked here and again on
                    // click. The popup shows their values at the time of the click, with
                    // Description as the first argument and Title as the second.
                    if (!string.IsNullOrWhiteSpace(Title.Invoke()) && !string.IsNullOrWhiteSpace(Description.Invoke()))
                    {
                        AddApplicationInfo(Title.Invoke(), string.Empty, () => { TaskUtils.DoAction(() => { return IoC.Instance.Resolve<IPopupService>().ShowMessage(new DialogMessageSettings(Description.Invoke(), Title.Invoke(), DialogMessageType.Information, DialogButton.OK)); }); });
                    }
                }
            }

            // Selecting the application page here also sets the initial PageTitle.
            OnChangePage(AppPageIndex);
        }

        /// <summary>
        /// Any index other than DevicePageIndex gives the application title. The index is stored
        /// unchanged, so for example 5 shows that title while both selection flags are false.
        /// </summary>
        public void OnChangePage(int index)
        {
            PageTitle = index == DevicePageIndex ? ApplicaStrings.DeviceInfo : ApplicaStrings.ApplicationInfo;

            PageIndex = index;
            OnPropertyChanged(nameof(IsApplicaInfoSelected));
            OnPropertyChanged(nameof(IsDeviceInfoSelected));
        }

        private void AddDeviceInfo(string key, string value, Action onClick = null)
        {
            AddInfo(DeviceInfos, key, value, onClick);
        }

        private void AddApplicationInfo(string key, string value, Action onClick = null)
        {
            AddInfo(ApplicaInfos, key, value, onClick);
        }

        private void AddInfo(ObservableCollection<InfoAdapter> collection, string key, string value, Action onClick)
        {
            // For example, ("Credits", "", action) is kept, while ("Plant", null, null) and (" ",
            // "x", null) are dropped.
            if (!string.IsNullOrWhiteSpace(key) && (!string.IsNullOrWhiteSpace(value) || onClick != null))
                collection.Add(new InfoAdapter(key, value, onClick));
        }

        /// <summary>
        /// An immutable row: name, value and click action are set once by the constructor.
        /// </summary>
        public class InfoAdapter : BaseViewModel
        {
            public string Name { get; }
            public string Value { get; }
            public Action OnClick { get; }

            public InfoAdapter(string name, string value, Action onClick)
            {
                Name = name;
                Value = value;
                OnClick = onClick;
            }
        }
    }
}
