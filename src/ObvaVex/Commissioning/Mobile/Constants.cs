/*
 * Collects fixed names and numbers that the app looks up by constant: image file names for
 * toolbar, menu, tab, bottom-bar, signal, state and data icons, folder and file names for logs and
 * exports, a PDF content type, UI sizes and notification keys. Nearly all members are public
 * const, so their values are copied into every assembly that reads them, and an edit takes effect
 * there only after that assembly is rebuilt. The few static fields, the remote logo and the three
 * ini names, are read at run time instead and can be reassigned by any code. The class keeps no
 * other state and has no methods.
 */
using ObvaVex.Commissioning.Utils;
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile
{
    /// <summary>
    /// Defines the <see cref="Constants" />
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// Defines the PDF_CONTENT_TYPE
        /// </summary>
        public const string PDF_CONTENT_TYPE = "application/pdf";

        /// <summary>
        /// Defines the MANUALS_EXTENSION
        /// </summary>
        public const string MANUALS_EXTENSION = ".pdf";

        #region Links and Social
        /// <summary>
        /// Unlike the other image names, this is a static field typed object, so readers receive an
        /// object holding the string "remote_logo.png" and must cast it before using it as a
        /// string; because it is not const, it can be replaced at run time, and every later reader
        /// sees the replacement.
        /// </summary>
        public static object REMOTE_LOGO = "remote_logo.png";

        #endregion

        #region Constant Functons

        /// <summary>
        /// Defines the CURRENT_EULA_VERSION
        /// </summary>
        public const int CURRENT_EULA_VERSION = 1;

        /// <summary>
        /// Defines the TIMEOUT_INTERNET_CONNECTION_CHECK_IN_SEC
        /// </summary>
        public const int TIMEOUT_INTERNET_CONNECTION_CHECK_IN_SEC = 1000;

        /// <summary>
        /// Defines the PRESET_GRAPH_LIMIT
        /// </summary>
        public const int PRESET_GRAPH_LIMIT = 7;

        #endregion

        #region Constant UI Sizes

        /// <summary>
        /// Toolbar height of connections.
        /// 
        /// This constant is used by the NavigationController/NavigationRenderer for Connections in IOS.
        /// </summary>
        public const double CONNECTION_TITLE_BAR_HEIGHT = 40;

        /// <summary>
        /// The height of the material button in the native Welsalia login page
        /// </summary>
        public const double WELSALIA_LOGIN_BUTTON_HEIGHT = 50;

        /// <summary>
        /// The image size of the Bottom Tab Bar in IOS
        /// </summary>
        public const double BOTTOM_NAVIGATION_IMG_SIZE = 18;

        /// <summary>
        /// The font size of the Bottom Tab Bar in IOS
        /// </summary>
        public const double BOTTOM_NAVIGATION_TEXT_FONT_SIZE = 9;

        /// <summary>
        /// The height of the Bottom Tab Bar in IOS
        /// </summary>
        public const double BOTTOM_NAVIGATION_BAR_HEIGHT = 50;

        /// <summary>
        /// The height of the IOS Context Menu cells
        /// </summary>
        public const float IOS_CONTEXT_MENU_CELL_HEIGHT = 44;

        /// <summary>
        /// The corner radius of the IOS Context Menu
        /// </summary>
        public const float IOS_CONTEXT_MENU_CORNER_RADIUS = 15;

        /// <summary>
        /// The shadow radius of the IOS Context Menu
        /// </summary>
        public const float IOS_CONTEXT_MENU_SHADOW_RADIUS = 4;

        /// <summary>
        /// The shadow opacity of the IOS Context Menu
        /// </summary>
        public const float IOS_CONTEXT_MENU_SHADOW_OPACITY = 0.23f;
        #endregion

        #region IOS Context Menu identifiers
        /// <summary>
        /// The identifier for the Context Menu cells in IOS
        /// </summary>
        public const string IOS_CONTEXT_MENU_CELL_IDENTIFIER = "TableCell";
        #endregion

        #region Notification Info Identifiers

        /// <summary>
        /// Defines the NotificationActionKey
        /// </summary>
        public const string NotificationActionKey = "NotificationActionKey";

        /// <summary>
        /// Defines the NotificationLandingPageKey
        /// </summary>
        public const string NotificationLandingPageKey = "NotificationLandingPageKey";

        /// <summary>
        /// Defines the ContentUpdateAvailableNotificationID
        /// </summary>
        public const int ContentUpdateAvailableNotificationID = 2001;

        #endregion

        #region SuffixForDisabledCommands

        /// <summary>
        /// Defines the DISABLED
        /// </summary>
        public const string DISABLED = "_disabled";

        /// <summary>
        /// Defines the DROPBOX_ICON
        /// </summary>
        public const string DROPBOX_ICON = "ic_dropbox.png";

        /// <summary>
        /// Defines the GOOGLE_DRIVE_ICON
        /// </summary>
        public const string GOOGLE_DRIVE_ICON = "ic_google_drive.png";

        /// <summary>
        /// Defines the ONE_DRIVE_ICON
        /// </summary>
        public const string ONE_DRIVE_ICON = "ic_one_drive.png";
        #endregion

        #region Toolbar Icons

        /// <summary>
        /// Defines the TOOLBAR_MENU_ICON
        /// </summary>
        public const string TOOLBAR_MENU_ICON = "ic_toolbar_menu.png";

        /// <summary>
        /// Defines the TOOLBAR_ALARMS_ICON
        /// </summary>
        public const string TOOLBAR_ALARMS_ICON = "ic_toolbar_alarms.png";

        /// <summary>
        /// Defines the TOOLBAR_ALERT_ICON
        /// </summary>
        public const string TOOLBAR_ALERT_ICON = "ic_toolbar_alert.png";

        /// <summary>
        /// Defines the TOOLBAR_APPLY_ICON
        /// </summary>
        public const string TOOLBAR_APPLY_ICON = "ic_toolbar_apply.png";

        /// <summary>
        /// Defines the TOOLBAR_APPLY_CHANGES_ICON
        /// </summary>
        public const string TOOLBAR_APPLY_CHANGES_ICON = "ic_toolbar_apply_changes.png";

        /// <summary>
        /// Defines the TOOLBAR_SAVE_ICON
        /// </summary>
        public const string TOOLBAR_SAVE_ICON = "ic_toolbar_save.png";

        /// <summary>
        /// Defines the TOOLBAR_SEND_ICON
        /// </summary>
        public const string TOOLBAR_SEND_ICON = "ic_toolbar_send.png";

        #endregion

        #region Nav Menu Icons

        /// <summary>
        /// Defines the NAV_MENU_ICON
        /// </summary>
        public const string NAV_MENU_ICON = "ic_nav_menu.png";

        /// <summary>
        /// Defines the NAV_DISCONNECT_ICON
        /// </summary>
        public const string NAV_DISCONNECT_ICON = "ic_nav_disconnect.png";
        #endregion

        #region Menu Icons

        /// <summary>
        /// Defines the MENU_ALARMS_ICON
        /// </summary>
        public const string MENU_ALARMS_ICON = "ic_menu_bell.png";

        /// <summary>
        /// Defines the MENU_CLONE_ICON
        /// </summary>
        public const string MENU_CLONE_ICON = "ic_menu_clone.png";

        /// <summary>
        /// Defines the MENU_CONFIGURATIONS_ICON
        /// </summary>
        public const string MENU_CONFIGURATIONS_ICON = "ic_menu_configuration.png";

        /// <summary>
        /// Defines the MENU_CONNECT_ICON
        /// </summary>
        public const string MENU_CONNECT_ICON = "ic_menu_connect.png";

        /// <summary>
        /// Defines the MENU_DISCONNECT_ICON
        /// </summary>
        public const string MENU_DISCONNECT_ICON = "ic_menu_disconnect.png";

        /// <summary>
        /// Defines the MENU_DOCUMENTS_ICON
        /// </summary>
        public const string MENU_DOCUMENTS_ICON = "ic_menu_documents.png";

        /// <summary>
        /// Defines the MENU_HOME_ICON
        /// </summary>
        public const string MENU_HOME_ICON = "ic_menu_home.png";

        /// <summary>
        /// Defines the MENU_INFO_ICON
        /// </summary>
        public const string MENU_INFO_ICON = "ic_menu_info.png";

        /// <summary>
        /// Defines the MENU_LIST_ICON
        /// </summary>
        public const string MENU_LIST_ICON = "ic_menu_list.png";

        /// <summary>
        /// Defines the MENU_SETTINGS_ICON
        /// </summary>
        public const string MENU_SETTINGS_ICON = "ic_menu_settings.png";

        /// <summary>
        /// Defines the MENU_CONTENT_ICON
        /// </summary>
        public const string MENU_CONTENT_ICON = "ic_menu_content.png";

        /// <summary>
        /// Defines the MENU_DATA_ICON
        /// </summary>
        public const string MENU_DATA_ICON = "ic_menu_data.png";

        /// <summary>
        /// Share Icon
        /// </summary>
        public const string MENU_SHARE_ICON = "ic_menu_share.png";

        /// <summary>
        /// Icon Prefix
        /// </summary>
        public const string NAVIGATION_ICON_PREFIX = "navigation_icon";

        #endregion

        #region Nav Menu (HTML)

        /// <summary>
        /// Defines the SEARCH_ICON
        /// </summary>
        public const string SEARCH_ICON = "ic_search.png";

        /// <summary>
        /// Defines the ACTION_MENU_ICON
        /// </summary>
        public const string ACTION_MENU_ICON = "ic_action_menu.png";
        #endregion

        #region Tab Icons

        /// <summary>
        /// Defines the TAB_ALARMS_ACTIVE_ICON
        /// </summary>
        public const string TAB_ALARMS_ACTIVE_ICON = "ic_tab_alarms_live.png";

        /// <summary>
        /// Defines the TAB_ALARMS_HISTORY_ICON
        /// </summary>
        public const string TAB_ALARMS_HISTORY_ICON = "ic_tab_alarms_history.png";

        /// <summary>
        /// Defines the TAB_CONFIGURATION_USER_ICON
        /// </summary>
        public const string TAB_CONFIGURATION_USER_ICON = "ic_tab_conf_user.png";

        /// <summary>
        /// Defines the TAB_CONFIGURATION_CLONE_ICON
        /// </summary>
        public const string TAB_CONFIGURATION_CLONE_ICON = "ic_tab_conf_clone.png";

        /// <summary>
        /// Defines the TAB_CONFIGURATION_FACTORY_ICON
        /// </summary>
        public const string TAB_CONFIGURATION_FACTORY_ICON = "ic_tab_conf_factory.png";
        #endregion

        #region Signal Strength
        /// <summary>
        /// Five signal icons that differ only in the digit, 0 to 4; the class maps no measured
        /// strength to them, so whatever picks one must keep its index inside that range, because
        /// no constant exists for "ic_signal_5.png".
        /// </summary>
        public const string SIGNAL_STRENGTH_0 = "ic_signal_0.png";
        public const string SIGNAL_STRENGTH_1 = "ic_signal_1.png";
        public const string SIGNAL_STRENGTH_2 = "ic_signal_2.png";
        public const string SIGNAL_STRENGTH_3 = "ic_signal_3.png";
        public const string SIGNAL_STRENGTH_4 = "ic_signal_4.png";
        #endregion

        #region State Icons
        /// <summary>
        /// Three result states, error, success and update, each with its own name; a further state
        /// needs its own constant, since no name here is built from a pattern.
        /// </summary>
        public const string STATE_ERROR = "ic_state_error.png";
        public const string STATE_SUCCESS = "ic_state_success.png";
        public const string STATE_UPDATE = "ic_state_update.png";
        #endregion

        #region Bottombar Icons
        /// <summary>
        /// Bottom-bar icons for the NFC, BLE, Wi-Fi and remote connection kinds, plus device and
        /// controller; each is a separate name, and nothing in this class ties it to the matching
        /// support switch in ApplicationConstants.
        /// </summary>
        public const string BOTTOMBAR_NFC = "ic_bottombar_nfc.png";
        public const string BOTTOMBAR_BLE = "ic_bottombar_ble.png";
        public const string BOTTOMBAR_WIFI = "ic_bottombar_wifi.png";
        public const string BOTTOMBAR_REMOTE = "ic_bottombar_remote.png";
        public const string BOTTOMBAR_DEVICE = "ic_bottombar_device.png";
        public const string BOTTOMBAR_CONTROLLER = "ic_bottombar_controller.png";
        #endregion

        #region Configurations

        /// <summary>
        /// Icons for folder and file rows of the configuration list and for the row that returns to
        /// the parent folder; callers refer to these constant names, so renaming a constant breaks
        /// them at compile time, while changing a value does not.
        /// </summary>
        public const string CONFIGURTION_LIST_FOLDER_ICON = "ic_folder.png";
        public const string CONFIGURTION_LIST_FILE_ICON = "ic_configuration.png";
        public const string CONFIGURATION_LIST_BACK_FOLDER_ICON = "ic_parent_folder.png";

        #endregion

        #region Remote Icons

        /// <summary>
        /// Icons for the remote tenant, username and password fields; all three values share the
        /// _blue ending, so changing that set means editing each value.
        /// </summary>
        public const string REMOTE_TENANT = "ic_remote_tenant_blue.png";
        public const string REMOTE_USERNAME = "ic_remote_username_blue.png";
        public const string REMOTE_PASSWORD = "ic_remote_password_blue.png";

        #endregion

        #region Logo
        /// <summary>
        /// Background and logo image names, held as plain file names like the icons above.
        /// </summary>
        public const string GRADIENT_BACKGROUND = "gradient_background.png";
        public const string WELSALIA_LOGO = "welsalia_logo.png";
        #endregion

        #region Icon

        public const string ICON = "app_icon.png";

        #endregion

        #region Device Placeholder
        /// <summary>
        /// Holds a bare name with no .png extension, unlike the image names around it, so readers
        /// get exactly "ic_device_placeholder".
        /// </summary>
        public const string DEVICE_PLACEHOLDER = "ic_device_placeholder";
        #endregion

        #region Calendar Icon

        public const string CALENDAR_ICON = "ic_calendar.png";

        #endregion

        #region Entry Icons
        /// <summary>
        /// EXPAND_MORE_ICON and EXPAND_LESS_ICON are two distinct names, so code that toggles an
        /// entry must choose between them itself.
        /// </summary>
        public const string EXPAND_MORE_ICON = "ic_expand_more.png";
        public const string EXPAND_LESS_ICON = "ic_expand_less.png";
        public const string EDIT_ENABLED_ICON = "ic_edit.png";
        #endregion

        #region Data
        /// <summary>
        /// Pause and play names for the data views, plus the interval icon; as with the expand
        /// pair, the class holds both states and leaves the choice to the reader.
        /// </summary>
        public const string PAUSE_ICON = "ic_pause.png";
        public const string PLAY_ICON = "ic_play.png";
        public const string INTERVAL_ICON = "ic_interval.png";

        /// <summary>
        /// Icon names for the live, log and event data tabs.
        /// </summary>
        public const string BOTTOMBAR_DATA_LIVE_ICON = "ic_tab_data_live.png";
        public const string BOTTOMBAR_DATA_LOG_ICON = "ic_tab_data_log.png";
        public const string BOTTOMBAR_DATA_EVENT_ICON = "ic_tab_data_event.png";

        public const string EDIT_PRESET_ICON = "ic_preset.png";

        /// <summary>
        /// Remote folder names in lower case with hyphens, kept apart from the local folder names
        /// below: crash logs are "crash-logs" here but "CrashLogsQueue" locally, so renaming one
        /// side leaves the other unchanged.
        /// </summary>
        public const string S3_FOLDER_CRASH_LOGS = "crash-logs";
        public const string S3_FOLDER_DEV_SYS_ERRS = "device-system-errors";

        /// <summary>
        /// Local folder names for log information, the crash log queue and navigation logs; they
        /// are PascalCase and independent of the remote names above.
        /// </summary>
        public const string FOLDER_LOG_INFOS = "LogInfos";
        public const string FOLDER_CRASH_LOGS = "CrashLogsQueue";
        public const string FOLDER_NAV_LOGS = "NavigationLogs";

        /// <summary>
        /// Only a prefix: this constant carries no extension, so whoever builds an export file name
        /// adds the rest to "DataExport".
        /// </summary>
        public const string LOG_EXPORT_DEFAULT_FILE_PREFIX = "DataExport";

        /// <summary>
        /// File names for the log information file, the navigation history text file and the log
        /// cache database, each with its extension included, unlike LOG_EXPORT_DEFAULT_FILE_PREFIX.
        /// </summary>
        public const string LOGFILE_INFO = "logInfos.nfo";
        public const string LOGFILE_NAV_HISTORY = "nav-history.txt";
        public const string LOG_DB_NAME = "logCache.db";

        #endregion

        /// <summary>
        /// These three ini names are static fields rather than const, so they are read when
        /// accessed, and any code can reassign them; after that, all later readers in any assembly
        /// see the new name.
        /// </summary>
        public static string DATA_INI_FILE_NAME = "data.ini";
        public static string DESCR_INI_FILE_NAME = "descr.ini";
        /// <summary>
        /// A composite format string: string.Format(DESCR_LANG_INI_FILE_NAME, "xx") gives
        /// "descr_xx.ini", while formatting it with no argument throws FormatException because
        /// nothing fills index 0; used as it is, the braces stay in the text.
        /// </summary>
        public static string DESCR_LANG_INI_FILE_NAME = "descr_{0}.ini";
    }
}
