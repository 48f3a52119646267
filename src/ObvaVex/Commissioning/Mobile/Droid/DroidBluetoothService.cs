/*
 * Asks the device's default Bluetooth adapter to turn on; on a device with no adapter, the
 * null-conditional call does nothing.
 */
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.OS;
using Java.Util;
using ObvaVex.Commissioning.Contracts;
using ObvaVex.Commissioning.Mobile.Services.Contracts;

namespace ObvaVex.Commissioning.Mobile.Droid
{
    public class DroidBluetoothService : IBluetoothService
    {
        public void Enable()
        {
            BluetoothAdapter.DefaultAdapter?.Enable();
        }
    }
}
