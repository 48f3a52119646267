// Stand-in of Plugin.BluetoothLE for building and running without a phone.
namespace Plugin.BluetoothLE
{
    /// <summary>
    /// Entry point of the plug-in. Current is a StandInAdapter unless a test sets another adapter.
    /// </summary>
    public static class CrossBleAdapter
    {
        public static IAdapter Current { get; set; } = new StandInAdapter();

        public static AndroidConfig AndroidConfiguration { get; } = new AndroidConfig();
    }

    /// <summary>
    /// Android options; kept, not acted on.
    /// </summary>
    public class AndroidConfig
    {
        public bool UseInternalSyncQueue { get; set; } = true;
        public bool RefreshServices { get; set; }
    }
}
