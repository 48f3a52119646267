// Part of the Android host stand-in: Android.Bluetooth types that the Android part uses; the BLE link is the Plugin.BluetoothLE stand-in's.
namespace Android.Bluetooth
{
    public class BluetoothAdapter : Java.Lang.Object
    {
        public static BluetoothAdapter DefaultAdapter { get; } = new BluetoothAdapter();

        public bool Enable() => true;
    }

    public class BluetoothDevice : Java.Lang.Object
    {
        public BluetoothDevice(string address)
        {
            Address = address;
        }

        public string Address { get; }
    }
}
