using System;
using System.Threading;

using Plugin.BluetoothLE;

namespace ObvaVex.Communication
{
    public partial class CommChannelBluetoothLE
    {
        #region Connection

        /// <summary>
        /// Connects the device given to <see cref="Connect(IDevice)"/>, reads its device
        /// information, asks <see cref="AuthFunc"/> for the password while the device does not accept
        /// the connection, and subscribes to the UART read characteristic.
        /// </summary>
        public Err Connect()
        {
            if (BleDevice == null)
                return Err.Bluetooth_DeviceNotFound;

            IDevice connected = null;
            using (var cts = new CancellationTokenSource(BLEConfig.SendTimeout))
            {
                BleDevice.ConnectWait()
                    .Subscribe(device => { connected = device; cts.Cancel(); },
                    ex => cts.Cancel(),
                    () => cts.Cancel(),
                    cts.Token);
                cts.Token.WaitHandle.WaitOne();
            }
            if (connected == null)
            {
                Disconnect();
                return Err.Bluetooth_Connect;
            }

            BLEConfig.Device = BleDevice;
            UpdateDeviceInformation();

            bleService = GetKnownService(BleDevice, BLEConfiguration.BLUETOOTH_SERVICE_ID, DEFAULT_TIMEOUT);
            if (bleService == null)
            {
                Disconnect();
                return Err.Bluetooth_ServiceNotFound;
            }

            bleCharWrite = GetKnownCharacteristic(bleService, BLEConfiguration.BLUETOOTH_CHARACTERISTIC_WRITE, DEFAULT_TIMEOUT);
            bleCharRead = GetKnownCharacteristic(bleService, BLEConfiguration.BLUETOOTH_CHARACTERISTIC_READ, DEFAULT_TIMEOUT);
            if (bleCharWrite == null || bleCharRead == null)
            {
                Disconnect();
                return Err.Bluetooth_CharacteristicsNotFound;
            }

            // A device with a password takes the connection once the password written is its own
            if (!PasswordAccepted() && SetChannelPassword(tryPassword => AuthFunc?.Invoke(BleDevice.Uuid, tryPassword) ?? false) != true)
            {
                Disconnect();
                return Err.Bluetooth_Connect;
            }

            receiveQueue.Reset();
            // A channel connected again listens once, not once per connection
            notificationHandler?.Dispose();
            notificationHandler = bleCharRead.RegisterAndNotify().Subscribe(OnNotify);

            ConnectionStatusChanged?.Invoke(this, ConnectionStatus.Connected);
            return Err.Ok;
        }

        /// <summary>
        /// Whether the device takes the connection: it has no password-accepted flag, or the flag is set
        /// </summary>
        private bool PasswordAccepted()
        {
            IGattService bleDeviceService = GetKnownService(BleDevice, "{EFAD0001-1BDF-4559-872E-B7947C44EBD8}", DEFAULT_TIMEOUT);
            IGattCharacteristic readPasswordOkChar = bleDeviceService == null ? null : GetKnownCharacteristic(bleDeviceService, "{EFAD000A-1BDF-4559-872E-B7947C44EBD8}", DEFAULT_TIMEOUT);
            byte[] passwordOk = readPasswordOkChar == null ? null : ReadCharacteristic(readPasswordOkChar, DEFAULT_TIMEOUT);
            return passwordOk == null || passwordOk.Length == 0 || passwordOk[0] == 1;
        }

        #endregion
    }
}
