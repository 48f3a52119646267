// Stand-in for Acr.Settings.CrossSettings: the entry point to the phone's preferences.
namespace Acr.Settings
{
    public static class CrossSettings
    {
        /// <summary>
        /// The preferences of this app.
        /// </summary>
        public static ISettings Current { get; } = new FileSettings();
    }
}
