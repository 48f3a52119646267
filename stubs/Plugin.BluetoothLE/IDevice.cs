// Stand-in of Plugin.BluetoothLE for building and running without a phone.
using System;

namespace Plugin.BluetoothLE
{
    /// <summary>
    /// A BLE peripheral. The observables are cold: nothing happens until they are subscribed.
    /// </summary>
    public interface IDevice
    {
        /// <summary>The platform's device object (on Android a BluetoothDevice); may be null here.</summary>
        object NativeDevice { get; }
        string Name { get; }
        Guid Uuid { get; }
        int MtuSize { get; }
        ConnectionStatus Status { get; }

        void Connect(ConnectionConfig config = null);
        void CancelConnection();

        /// <summary>Emits the current status at once, then each change.</summary>
        IObservable<ConnectionStatus> WhenStatusChanged();
        IObservable<IGattService> DiscoverServices();
        IObservable<IGattService> GetKnownService(Guid serviceUuid);
        IObservable<int> RequestMtu(int size);
    }
}
