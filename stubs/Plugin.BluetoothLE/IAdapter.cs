// Stand-in of Plugin.BluetoothLE for building and running without a phone.
using System;
using System.Collections.Generic;

namespace Plugin.BluetoothLE
{
    /// <summary>
    /// The phone's Bluetooth adapter.
    /// </summary>
    public interface IAdapter
    {
        IObservable<IEnumerable<IDevice>> GetConnectedDevices();

        /// <summary>Emits the devices in range, and those that come in range while subscribed; never completes.</summary>
        IObservable<IScanResult> Scan();
    }

    public interface IScanResult
    {
        IDevice Device { get; }
        int Rssi { get; }
    }
}
