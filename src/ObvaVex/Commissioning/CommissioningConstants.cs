using ObvaVex.Components.Services;
using ObvaVex.Utils;
using System;

namespace ObvaVex.Commissioning
{
    /// <summary>
    /// Folders and files of the commissioning application
    /// </summary>
    public static class CommissioningConstants
    {
        /// <summary>
        /// Reserved application folder
        /// </summary>
        private static string applicationDir;

        /// <summary>
        /// Application data folder
        /// </summary>
        private static string applicationDataDir;

        /// <summary>
        /// Reserved application folder, not shown to the user (databases).
        /// The platform sets it at start; by default the platform's reserved directory
        /// </summary>
        public static string ApplicationDir
        {
            get { return applicationDir ?? (applicationDir = IoC.Instance.Resolve<IPlatformService>().ApplicationReservedDirectory); }
            set { applicationDir = value; }
        }

        /// <summary>
        /// Application data folder, the root of all the other folders.
        /// The platform sets it at start; by default the platform's application data directory
        /// </summary>
        public static string ApplicationDataDir
        {
            get { return applicationDataDir ?? (applicationDataDir = IoC.Instance.Resolve<IPlatformService>().ApplicationDataDirectory); }
            set { applicationDataDir = value; }
        }

        /// <summary>
        /// Data folder of the brand, where the files exported for the user are saved
        /// </summary>
        public static string RendareltionDataDir
        {
            get { return ApplicationDataDir; }
        }

        /// <summary>
        /// Cache of the packages downloaded from the content manager: &lt;oem&gt;-&lt;product&gt;/&lt;machine&gt;_v&lt;version&gt;
        /// </summary>
        public static string CloudCacheDir
        {
            get { return PathUtils.Combine(ApplicationDataDir, "CloudCache"); }
        }

        /// <summary>
        /// Personal files of the user (configurations, reports), laid out as the cloud cache
        /// </summary>
        public static string PersonalDir
        {
            get { return PathUtils.Combine(ApplicationDataDir, "Personal"); }
        }

        /// <summary>
        /// Debug log files (Log_&lt;time&gt;.log)
        /// </summary>
        public static string DebugLogsDir
        {
            get { return PathUtils.Combine(ApplicationDataDir, "DebugLogs"); }
        }

        /// <summary>
        /// Local databases (log cache) and the data export files made from them
        /// </summary>
        public static string DatabasesDir
        {
            get { return PathUtils.Combine(ApplicationDir, "Databases"); }
        }

        /// <summary>
        /// Device logs waiting to be sent to the cloud
        /// </summary>
        public static string LogQueueDirectory
        {
            get { return PathUtils.Combine(ApplicationDataDir, "LogQueue"); }
        }

        /// <summary>
        /// Diagnostic reports of the operations (a folder per operation)
        /// </summary>
        public static string ReportsDir
        {
            get { return PathUtils.Combine(ApplicationDataDir, "Reports"); }
        }

        /// <summary>
        /// Snapshots uploaded from the devices
        /// </summary>
        public static string SnapshotsDir
        {
            get { return PathUtils.Combine(ApplicationDataDir, "Snapshots"); }
        }

        /// <summary>
        /// Options of the application (language, theme, conversion zone)
        /// </summary>
        public static string OptionsFilePath
        {
            get { return PathUtils.Combine(ApplicationDataDir, "options.xml"); }
        }

        /// <summary>
        /// New file for the system errors read from a device, in the folder whose files are uploaded
        /// to the cloud (Documents/DeviceSystemErrors); the folder is created if needed
        /// </summary>
        public static string DeviceSystemErrorFilePath
        {
            get
            {
                string directory = PathUtils.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "DeviceSystemErrors");
                DirectoryUtils.CreateDirIfNeeded(directory);
                return PathUtils.Combine(directory, $"{DateTime.UtcNow:yyyyMMdd-HHmmss-fff}.xml");
            }
        }
    }
}
