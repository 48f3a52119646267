/*
 * Returns a BLE device's hardware address by casting its native object to an Android
 * BluetoothDevice.
 */
using Plugin.BluetoothLE;
using ObvaVex.Mobile.Contracts;

namespace ObvaVex.Mobile.Utils
{
    public class DroidBleHelper : IBleHelper
	{
		public string GetAddress(IDevice device) => (device.NativeDevice as Android.Bluetooth.BluetoothDevice).Address;
	}
}
