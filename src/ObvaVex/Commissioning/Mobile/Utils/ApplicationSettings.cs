/*
 * Exposes read-only application settings stored in an INI file at
 * WorkspacePathsProvider.ApplicationSettingsPath. Every property read builds a fresh INIFile
 * through Ini. As a result, changes to the file are picked up on the next read, and no parsed
 * values are kept between calls.
 */
using ObvaVex.Commissioning.Mobile.Services;
using ObvaVex.Commissioning.DataModels;
using System.IO;
using System.Text;
using ObvaVex.Utils;

namespace ObvaVex.Commissioning.Mobile.Utils
{
    public static class ApplicationSettings
    {
        /// <summary>
        /// When the settings file is absent, or building the INIFile throws, this falls back to an
        /// INIFile built with null. Callers therefore get an object from this getter instead of an
        /// exception. UTF-8 is set in both branches.
        /// </summary>
        private static INIFile Ini
        {
            get
            {
                try
                {
                    return new INIFile(File.Exists(WorkspacePathsProvider.ApplicationSettingsPath) ? WorkspacePathsProvider.ApplicationSettingsPath : null)
                    {
                        Encoding = Encoding.UTF8
                    };
                }
                catch
                {
                    return new INIFile(null)
                    {
                        Encoding = Encoding.UTF8
                    };
                }
            }
        }

        const string ENABLE_SECTION = "ENABLE";
        public static bool EnableWebViewDebug => Ini.GetField<bool>(ENABLE_SECTION, "WebViewDebug", false);

        public static bool EnableFirmwareUpdate => Ini.GetField<bool>(ENABLE_SECTION, "FirmwareUpdate", false);

        /// <summary>
        /// A missing key gives null here, whereas the switches above give false.
        /// </summary>
        public static string EnableLanguages => Ini.GetField<string>(ENABLE_SECTION, "Languages", null);

        const string LEGACY_SECTION = "LEGACY";
        public static string LegacyShadowLogsPath => Ini.GetField<string>(LEGACY_SECTION, "ShadowLogsPath");

        const string WELSALIA_SECTION = "WELSALIA";
        public static string WelsaliaBaseURL => Ini.GetField<string>(WELSALIA_SECTION, "BaseURL");

        public static string WelsaliaPublicTenant => Ini.GetField<string>(WELSALIA_SECTION, "PublicTenant");

        const string TERA_SECTION = "TERA";
        public static string TeraBaseURL => Ini.GetField<string>(TERA_SECTION, "BaseURL");
    }
}
