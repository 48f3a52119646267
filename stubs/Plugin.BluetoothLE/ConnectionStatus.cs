// Stand-in of Plugin.BluetoothLE for building and running without a phone.
namespace Plugin.BluetoothLE
{
    /// <summary>
    /// Connection state of a device, as the plug-in reports it.
    /// </summary>
    public enum ConnectionStatus
    {
        Disconnected,
        Disconnecting,
        Connected,
        Connecting
    }
}
