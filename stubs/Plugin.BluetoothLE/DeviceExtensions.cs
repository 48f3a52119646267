// Stand-in of Plugin.BluetoothLE for building and running without a phone.
// (Not named "Extensions": the project declares its own Plugin.BluetoothLE.Extensions, which would
// hide a class of that name from this assembly, and with it these methods.)
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;

namespace Plugin.BluetoothLE
{
    public static class DeviceExtensions
    {
        /// <summary>
        /// Emits the device each time it becomes connected (at once if it already is).
        /// </summary>
        public static IObservable<IDevice> WhenConnected(this IDevice device) =>
            device
                .WhenStatusChanged()
                .Where(x => x == ConnectionStatus.Connected)
                .Select(_ => device);

        /// <summary>
        /// Starts connecting if the device is disconnected. Disposing the result does nothing:
        /// the caller cancels the connection itself.
        /// </summary>
        public static IDisposable ConnectDevice(this IDevice device, ConnectionConfig config = null)
        {
            if (device.Status == ConnectionStatus.Disconnected)
                device.Connect(config);

            return Disposable.Empty;
        }

        /// <summary>
        /// Turns notifications on and emits them; unsubscribing turns them off.
        /// </summary>
        public static IObservable<CharacteristicGattResult> RegisterAndNotify(this IGattCharacteristic characteristic, bool useIndicationIfAvailable = false) =>
            characteristic
                .EnableNotifications(useIndicationIfAvailable)
                .Select(_ => characteristic.WhenNotificationReceived())
                .Switch()
                .Finally(() => characteristic.DisableNotifications().Subscribe(_ => { }, _ => { }));
    }
}
