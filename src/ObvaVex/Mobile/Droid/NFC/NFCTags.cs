/*
 * Names Android NFC tag technologies as the strings that tech-list filters use, plus an enum
 * naming the two technologies this library drives.
 */
using Android.Nfc.Tech;

namespace ObvaVex.Mobile.NFC {
    /// <summary>
    /// Contains the NFC technologies directory for Android when requesting TechFilters
    /// </summary>
    public static class NFCTechs {
        /// <summary>
        /// Values are fully qualified Android class names, the form Tag.GetTechList reports.
        /// </summary>
        public const string IsoDep = "android.nfc.tech.IsoDep";
        public const string NfcA = "android.nfc.tech.NfcA";
        public const string NfcB = "android.nfc.tech.NfcB";
        public const string NfcF = "android.nfc.tech.NfcF";
        public const string NfcV = "android.nfc.tech.NfcV";
        public const string Ndef = "android.nfc.tech.Ndef";
        public const string NdefFormatable = "android.nfc.tech.NdefFormatable";
        public const string MifareClassic = "android.nfc.tech.MifareClassic";
        public const string MifareUltralight = "android.nfc.tech.MifareUltralight";
    }

    /// <summary>
    /// Contains generic NFCTech for use with specific device.
    /// </summary>
    public enum IecNFCTech {
        /// <summary>
        /// Unknown is 0, so it is the enum's default value.
        /// </summary>
        Unknown,
        MifareUltralight,
        NfcV
    }
}
