// Stand-in of Plugin.BluetoothLE for building and running without a phone.
using System;

namespace Plugin.BluetoothLE
{
    public interface IGattCharacteristic
    {
        IGattService Service { get; }
        Guid Uuid { get; }
        string Description { get; }
        bool IsNotifying { get; }
        byte[] Value { get; }

        IObservable<CharacteristicGattResult> Read();
        IObservable<CharacteristicGattResult> WriteWithoutResponse(byte[] value);

        /// <summary>Turns notifications on; until then the device's notifications are dropped.</summary>
        IObservable<CharacteristicGattResult> EnableNotifications(bool useIndicationIfAvailable = false);
        IObservable<CharacteristicGattResult> DisableNotifications();

        /// <summary>Hot: the notifications received while it is subscribed and notifications are on.</summary>
        IObservable<CharacteristicGattResult> WhenNotificationReceived();
    }
}
