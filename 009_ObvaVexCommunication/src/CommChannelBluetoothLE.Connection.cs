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
        /// information and subscribes to the UART read characteristic.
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

            receiveQueue.Reset();
            // A channel connected again listens once, not once per connection
            notificationHandler?.Dispose();
            notificationHandler = bleCharRead.RegisterAndNotify().Subscribe(OnNotify);

            ConnectionStatusChanged?.Invoke(this, ConnectionStatus.Connected);
            return Err.Ok;
        }

        #endregion
    }
}
