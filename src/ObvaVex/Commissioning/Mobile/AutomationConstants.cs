/*
 * Supplies the string ids that automated UI tests use to find controls: alarm dialog fields,
 * dialog buttons, master page items, list elements, the search entry, bottom-bar tabs and the NFC
 * animation. Every id is built with nameof on its own field, so its value always equals the field
 * name, such as "ID_ENTRY_SEARCH". Renaming a field therefore changes the id a test must look for.
 */
namespace ObvaVex.Commissioning.Mobile
{
    /// <summary>
    /// Fields are public static and not const, so any code can reassign an id at run time, and
    /// views and tests that read it afterwards get the new string.
    /// </summary>
    public static class AutomationConstants
    {
        /// <summary>
        /// nameof is resolved at compile time, so each value needs no reflection and cannot drift
        /// from its field name.
        /// </summary>
        public static string ID_ChooseConnection = nameof(ID_ChooseConnection);

        public static string ID_ALM_DIALOG_CODE = nameof(ID_ALM_DIALOG_CODE);
        public static string ID_ALM_DIALOG_DESC = nameof(ID_ALM_DIALOG_DESC);
        public static string ID_ALM_DIALOG_START_VAL = nameof(ID_ALM_DIALOG_START_VAL);
        public static string ID_ALM_DIALOG_STOP_VAL = nameof(ID_ALM_DIALOG_STOP_VAL);

        public static string ID_DIALOG_BUTTON_POSITIVE = nameof(ID_DIALOG_BUTTON_POSITIVE);
        public static string ID_DIALOG_BUTTON_NEGATIVE = nameof(ID_DIALOG_BUTTON_NEGATIVE);

        public static string ID_MASTER_PAGE_ITEM = nameof(ID_MASTER_PAGE_ITEM);

        public static string ID_CUSTOM_INPUT_DIALOG_SWITCH = nameof(ID_CUSTOM_INPUT_DIALOG_SWITCH);

        public static string ID_ALM_ACTIVE_LIST_ELEMENT = nameof(ID_ALM_ACTIVE_LIST_ELEMENT);
        public static string ID_ALM_HISTORY_LIST_ELEMENT = nameof(ID_ALM_HISTORY_LIST_ELEMENT);
        public static string ID_CONN_LIST_ELEMENT = nameof(ID_CONN_LIST_ELEMENT);
        public static string ID_LIST_VARIABLES = nameof(ID_LIST_VARIABLES);
        public static string ID_ENTRY_SEARCH = nameof(ID_ENTRY_SEARCH);

        /// <summary>
        /// Tab ids follow ID_BOTTOMBAR_TAB_, then the area, then the tab, as in ALM_ACTIVE or
        /// CONN_NFC; keeping that pattern keeps new ids consistent with the existing ones.
        /// </summary>
        public static string ID_BOTTOMBAR_TAB_ALM_ACTIVE = nameof(ID_BOTTOMBAR_TAB_ALM_ACTIVE);
        public static string ID_BOTTOMBAR_TAB_ALM_HISTORY = nameof(ID_BOTTOMBAR_TAB_ALM_HISTORY);

        public static string ID_BOTTOMBAR_TAB_CONF_CLONE = nameof(ID_BOTTOMBAR_TAB_CONF_CLONE);
        public static string ID_BOTTOMBAR_TAB_CONF_PERSONAL = nameof(ID_BOTTOMBAR_TAB_CONF_PERSONAL);
        public static string ID_BOTTOMBAR_TAB_CONF_FACTORY = nameof(ID_BOTTOMBAR_TAB_CONF_FACTORY);

        public static string ID_BOTTOMBAR_TAB_CONN_NFC = nameof(ID_BOTTOMBAR_TAB_CONN_NFC);
        public static string ID_BOTTOMBAR_TAB_CONN_BLE = nameof(ID_BOTTOMBAR_TAB_CONN_BLE);
        public static string ID_BOTTOMBAR_TAB_CONN_REMOTE = nameof(ID_BOTTOMBAR_TAB_CONN_REMOTE);
        public static string ID_BOTTOMBAR_TAB_CONN_WIFI = nameof(ID_BOTTOMBAR_TAB_CONN_WIFI);

        public static string ID_BOTTOMBAR_TAB_INFO_APP = nameof(ID_BOTTOMBAR_TAB_INFO_APP);
        public static string ID_BOTTOMBAR_TAB_INFO_DEV = nameof(ID_BOTTOMBAR_TAB_INFO_DEV);

        public static string ID_BOTTOMBAR_TAB_SET_APP = nameof(ID_BOTTOMBAR_TAB_SET_APP);
        public static string ID_BOTTOMBAR_TAB_SET_DEV = nameof(ID_BOTTOMBAR_TAB_SET_DEV);

        public static string ID_NFC_ANIMATION = nameof(ID_NFC_ANIMATION);

        public static string ID_INFO_LIST_ELEMENT = nameof(ID_INFO_LIST_ELEMENT);
        public static string ID_SET_LIST_ELEMENT = nameof(ID_SET_LIST_ELEMENT);
        public static string ID_VAR_LIST_ELEMENT = nameof(ID_VAR_LIST_ELEMENT);
        public static string ID_CONF_LIST_ELEMENT = nameof(ID_CONF_LIST_ELEMENT);
        public static string ID_LIST_BLE_DEVICES = nameof(ID_LIST_BLE_DEVICES);
    }
}
