// Stand-in of Plugin.BluetoothLE for building and running without a phone.
using System;

namespace Plugin.BluetoothLE
{
    public interface IGattService
    {
        IDevice Device { get; }
        Guid Uuid { get; }
        string Description { get; }

        IObservable<IGattCharacteristic> GetKnownCharacteristics(params Guid[] characteristicIds);
    }
}
