/*
 * Holds the page names a navigation request can name, as string constants in one static class so
 * callers share a single spelling. The texts differ from the constant names, being camelCase and
 * sometimes shortened, such as updateFW and cloneParams, so callers should use the constants
 * rather than retype them.
 */
namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request
{
    /// <summary>
    /// Enumeration with the possible pages to navigate that can be requested on atvise third party requests, documented on:
    /// - https://documentation.atvise.com/atstudio150/447.Web_Interface#Navigation_Command
    /// </summary>
    public static class NavigateToPage
    {
        public const string INFO = "info";
        public const string DOCUMENTS = "documents";
        public const string CONFIGURATION = "configuration";
        public const string DATE_TIME = "dateTime";
        /// <summary>
        /// These two share their text with the NFC constants in InvokedCommand, so a bare string
        /// does not show whether a page or a command was meant.
        /// </summary>
        public const string NFC_READ = "nfcRead";
        public const string NFC_WRITE = "nfcWrite";
        public const string CHANGES_LIST = "changesList";
        public const string PARAMS_LIST = "paramsList";
        public const string HOME = "home";
        public const string SET_DEV_NAME = "setDevName";
        public const string SET_DEV_PASS = "setDevPass";
        public const string UPDATE_FIRMWARE = "updateFW";
        public const string CLONE_PARAMETERS = "cloneParams";
        public const string SAVE_PARAMETERS = "saveParams";
        public const string ALARMS = "alarms";
        public const string ALARMS_HISTORY = "alarmsHistory";
        public const string PACKETS_MANAGER = "packetsManager";
        public const string DISCONNECT = "disconnect";
        public const string DATA = "data";
    }
}
