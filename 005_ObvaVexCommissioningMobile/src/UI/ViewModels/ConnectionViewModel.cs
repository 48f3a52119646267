using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using ObvaVex.Communication;
using ObvaVex.Components.Commands;
using ObvaVex.Components.Services;
using ObvaVex.Utils;
using Plugin.BluetoothLE;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    /// <summary>
    /// Landing page when no workspace is loaded: offers the ways to connect (<see cref="ConnectionType"/>)
    /// and starts the workspace load of the chosen one.
    /// </summary>
    public class ConnectionViewModel : BaseMobileNavigableViewModel
    {
        /// <summary>
        /// Seconds the bluetooth scan lasts.
        /// </summary>
        private const int SCAN_SECONDS = 5;

        /// <summary>
        /// Modbus TCP port used when the typed address has none.
        /// </summary>
        private const int MODBUS_TCP_PORT = 502;

        private ICommand connect;

        /// <summary>
        /// Gets the ways to connect offered to the user.
        /// </summary>
        public IEnumerable<ConnectionType> ConnectionTypes { get; } =
            Enum.GetValues(typeof(ConnectionType)).Cast<ConnectionType>().Where(type => type != ConnectionType.none).ToArray();

        /// <summary>
        /// Gets the command that connects in the way given as parameter.
        /// </summary>
        public ICommand Connect => connect ?? (connect = new DelegateCommand<ConnectionType>(type => TaskUtils.DoAction(() => DoConnect(type), nameof(Connect))));

        public ConnectionViewModel()
        {
            PageTitle = ApplicaStrings.Connect;
        }

        private void DoConnect(ConnectionType type)
        {
            switch (type)
            {
                case ConnectionType.bluetooth:
                    ConnectBluetooth();
                    break;
                case ConnectionType.wifi:
                    ConnectWifi();
                    break;
                case ConnectionType.nfc:
                    ConnectNfc();
                    break;
                case ConnectionType.remote:
                    var changeDevice = IoC.Instance.Resolve<ChangeDeviceViewModel>();
                    changeDevice.ShowInChildPage = true;
                    changeDevice.Appear();
                    break;
            }
        }

        /// <summary>
        /// Scans, lets the user pick a device and loads the workspace over a BLE channel.
        /// </summary>
        private void ConnectBluetooth()
        {
            var devices = CrossBleAdapter.Current.Scan()
                .Select(result => result.Device)
                .Where(device => !string.IsNullOrEmpty(device.Name))
                .TakeUntil(DateTimeOffset.Now.AddSeconds(SCAN_SECONDS))
                .ToList().Wait()
                .GroupBy(device => device.Uuid).Select(group => group.First()).ToList();

            var name = DialogService.SelectInput(new DialogInputSettings(ApplicaStrings.Device, ApplicaStrings.Bluetooth, devices.Select(device => device.Name).ToList()))?.FirstOrDefault();
            var selected = devices.FirstOrDefault(device => device.Name == name);
            if (selected == null)
                return;

            var channel = new CommChannelBluetoothLE
            {
                // The device asks for its password: try what the user types until it is accepted or cancelled
                AuthFunc = (uuid, tryPassword) =>
                {
                    string password;
                    while ((password = DialogService.RequestInput(new DialogInputSettings(ApplicaStrings.InsertBluetoothPasswordRequest, selected.Name, DialogInputType.Password))) != null)
                    {
                        if (tryPassword(password))
                            return true;
                        DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.InvalidPassword, null, DialogMessageType.Error, DialogButton.OK));
                    }
                    return false;
                }
            };

            if (channel.Connect(selected) != Err.Ok)
            {
                DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.Error, null, DialogMessageType.Error, DialogButton.OK));
                return;
            }

            MobileWorkspace.BleDeviceName = selected.Name;
            // Over BLE the load needs the device's Report Slave ID answer up front
            MobileWorkspace.ConnectionType = ConnectionType.bluetooth;
            MobileWorkspace.LoadWorkspaceModbus(channel, false, false, false, MobileWorkspace.GetReportSlaveID(channel, 0));
        }

        /// <summary>
        /// Loads the workspace over Modbus TCP from the address ("host" or "host:port") the user types.
        /// </summary>
        private void ConnectWifi()
        {
            var address = DialogService.RequestInput(new DialogInputSettings("IP", ApplicaStrings.Connect, (Func<string, string>)null))?.Trim();
            if (string.IsNullOrEmpty(address))
                return;

            var parts = address.Split(':');
            var channel = new CommChannelTcp();
            channel.TcpConfig.HostName = parts[0];
            channel.TcpConfig.HostPort = parts.Length > 1 && int.TryParse(parts[1], out int port) ? port : MODBUS_TCP_PORT;

            if (channel.Connect() != Err.Ok)
            {
                DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.Error, null, DialogMessageType.Error, DialogButton.OK));
                return;
            }

            MobileWorkspace.ConnectionType = ConnectionType.wifi;
            MobileWorkspace.LoadWorkspaceModbus(channel, false, false, false, null);
        }

        /// <summary>
        /// Opens the NFC read popup; the header read from the tag loads the workspace.
        /// </summary>
        private void ConnectNfc()
        {
            var popup = IoC.Instance.Resolve<NfcPopupViewModel>();
            EventHandler<NFC.Events.NFCHeaderEventArg> headerRead = null;
            headerRead = (sender, e) =>
            {
                NFCManager.NfcReadHeaderCompleted -= headerRead;
                DispatcherService.ExecuteOnUiThread(popup.Disappear);
                MobileWorkspace.ConnectionType = ConnectionType.nfc;
                MobileWorkspace.LoadWorkspaceNFC(e.NfcHeader);
            };
            NFCManager.NfcReadHeaderCompleted += headerRead;

            popup.Title = ApplicaStrings.ApproachNFCToRead;
            popup.CancelAction = () => NFCManager.NfcReadHeaderCompleted -= headerRead;
            popup.NfcRequest = NfcRequest.Read;
            DispatcherService.ExecuteOnUiThread(popup.Appear);
        }
    }
}
