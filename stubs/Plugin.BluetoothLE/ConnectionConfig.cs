// Stand-in of Plugin.BluetoothLE for building and running without a phone.
namespace Plugin.BluetoothLE
{
    /// <summary>
    /// Options of IDevice.Connect. The stand-in keeps the value and does not act on it.
    /// </summary>
    public class ConnectionConfig
    {
        public bool AutoConnect { get; set; } = true;
    }
}
