/*
 * Contract for getting an address string for a Plugin.BluetoothLE device.
 */
using Plugin.BluetoothLE;

namespace ObvaVex.Mobile.Contracts
{    

    public interface IBleHelper
    {
        string GetAddress(IDevice device);
    }
}
