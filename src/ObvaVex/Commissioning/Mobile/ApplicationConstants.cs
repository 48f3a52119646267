using System;
using System.Collections.Generic;

namespace ObvaVex.Commissioning.Mobile
{
    /// <summary>
    /// Defines the <see cref="ApplicationConstants" />
    /// </summary>
    public static class ApplicationConstants
    {
        /// <summary>
        /// Defines the _appName
        /// </summary>
        private static string _appName;

        /// <summary>
        /// Defines the _iosAppStoreId
        /// </summary>
        private static string _iosAppStoreId;

        /// <summary>
        /// Defines the _contentManagerApp
        /// </summary>
        private static string _contentManagerApp;

        /// <summary>
        /// Defines the _contentManagerDefaultUrl
        /// </summary>
        private static string _contentManagerDefaultUrl;

        /// <summary>
        /// Defines the _contentManagerDefaultAutoFill
        /// </summary>
        private static string _contentManagerDefaultAutoFill;
        /// <summary>
        /// Defines the _teraPortalDefaultUrl
        /// </summary>
        private static string _teraPortalDefaultUrl;

        /// <summary>
        /// Defines the _teraPortalDefaultAutoFill
        /// </summary>
        private static string _teraPortalDefaultAutoFill;

        /// <summary>
        /// Gets or sets the AppName
        /// </summary>
        public static string AppName { get => _appName ?? throw new NullReferenceException(); set => _appName = value; }

        /// <summary>
        /// Gets or sets the IOSAppStoreId
        /// </summary>
        public static string IOSAppStoreId { get => _iosAppStoreId ?? throw new NullReferenceException(); set => _iosAppStoreId = value; }

        /// <summary>
        /// Gets or sets the ContentManagerApp
        /// </summary>
        public static string ContentManagerApp { get => _contentManagerApp ?? throw new NullReferenceException(); set => _contentManagerApp = value; }

        /// <summary>
        /// Gets or sets the ContentManagerDefaultUrl
        /// </summary>
        public static string ContentManagerDefaultUrl { get => _contentManagerDefaultUrl ?? throw new NullReferenceException(); set => _contentManagerDefaultUrl = value; }

        /// <summary>
        /// Gets or sets the ContentManagerDefaultAutoFill
        /// </summary>
        public static string ContentManagerDefaultAutoFill { get => _contentManagerDefaultAutoFill ?? throw new NullReferenceException(); set => _contentManagerDefaultAutoFill = value; }

        /// <summary>
        /// Gets or sets the TeraPortalDefaultUrl
        /// </summary>
        public static string TeraPortalDefaultUrl { get => _teraPortalDefaultUrl ?? throw new NullReferenceException(); set => _teraPortalDefaultUrl = value; }

        /// <summary>
        /// Gets or sets the TeraPortalDefaultAutoFill
        /// </summary>
        public static string TeraPortalDefaultAutoFill { get => _teraPortalDefaultAutoFill ?? throw new NullReferenceException(); set => _teraPortalDefaultAutoFill = value; }

        /// <summary>
        /// Gets or sets a value indicating whether NfcSupport
        /// </summary>
        public static bool NfcSupport = false;

        /// <summary>
        /// Gets or sets a value indicating whether BleSupport
        /// </summary>
        public static bool BleSupport = false;

        /// <summary>
        /// Gets or sets a value indicating whether WifiSupport
        /// </summary>
        public static bool WifiSupport = false;

        /// <summary>
        /// Gets or sets a value indicating whether RemoteSupport
        /// </summary>
        public static bool RemoteSupport = false;

        /// <summary>
        /// Gets or sets a value indicating whether AlarmsSupport
        /// </summary>
        public static bool AlarmsSupport = false;

        /// <summary>
        /// Gets or sets a value indicating whether DataSupport
        /// </summary>
        public static bool DataSupport = false;

        /// <summary>
        /// Gets or sets a value indicating whether ParametersSupport
        /// </summary>
        public static bool ParametersSupport = false;

        /// <summary>
        /// Gets or sets a value indicating whether ConfigurationsSupport
        /// </summary>
        public static bool ConfigurationsSupport = false;

        /// <summary>
        /// Gets or sets a value indicating whether ShareSupport
        /// </summary>
        public static bool ShareSupport = false;

        /// <summary>
        /// Gets or sets a value indicating whether PgdxSupport
        /// </summary>
        public static bool PgdxSupport = false;

        /// <summary>
        /// Gets or sets a value indicating whether WifiGtwSupport
        /// </summary>
        public static bool WifiGtwSupport = false;

        /// <summary>
        /// Gets or sets a value indicating whether the CpcoSupport flag is supported
        /// </summary>
        public static bool CpcoSupport = false;

        /// <summary>
        /// Gets or sets a value indicating whether LiveSupport
        /// </summary>
        public static bool LiveSupport = false;

        /// <summary>
        /// Gets or sets a value indicating whether GraphSupport
        /// </summary>
        public static bool GraphSupport = false;

        /// <summary>
        /// Gets or sets a value indicating whether EventSupport
        /// </summary>
        public static bool EventSupport = false;

        /// <summary>
        /// Gets or sets the FactoryType: the device family the app is built for
        /// </summary>
        public static ApplicationType FactoryType = ApplicationType.None;

        /// <summary>
        /// Gets or sets the ProfilesLibrary the app's machine profiles come from
        /// </summary>
        public static ProfilesLibrary ProfilesLibrary = ProfilesLibrary.None;

        /// <summary>
        /// Gets or sets the serial number reported for a BCU instead of the device's own (0: use the device's)
        /// </summary>
        public static ulong GlycolForceReportSerialNumber = 0;

        /// <summary>
        /// Gets or sets a value indicating whether the reader password must be set before connecting
        /// </summary>
        public static bool ShowReaderPassword = false;

        /// <summary>
        /// Gets or sets the PageLogo
        /// </summary>
        public static string PageLogo = null;

        /// <summary>
        /// Gets or sets a value indicating whether DynamicView_ShowSaveConfigurationButton
        /// </summary>
        public static bool DynamicView_ShowSaveConfigurationButton = false;

        /// <summary>
        /// Gets or sets a value indicating whether SettingsView_ShowRestartAppToChangeLanguage
        /// </summary>
        public static bool SettingsView_ShowRestartAppToChangeLanguage = false;

        /// <summary>
        /// Gets or sets SupportedLanguages
        /// </summary>
        public static string[] SupportedLanguages = new[] { "en-US", "it-IT", "ru-RU", "pl-PL", "de-DE", "zh-CN", "es-ES", "fr-FR", "ko-KR", "pt-PT", "el-GR" };

        /// <summary>
        /// Defines the action of adding additional info
        /// List with tuple of 2 functions: label and value
        /// </summary>
        public static List<ValueTuple<Func<string>, Func<string>>> AdditionalInfos { get; } = new List<ValueTuple<Func<string>, Func<string>>>();
    }
}
