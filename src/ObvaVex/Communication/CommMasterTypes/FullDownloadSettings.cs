/*
 * Options for one full download, built from either a file name or a byte array. The private
 * constructor fills in the defaults first. The public constructor then sets only the source it was
 * given, so the other source stays null.
 */
using System;

namespace ObvaVex.Communication.CommMasterTypes
{
    public class FullDownloadSettings
    {
        public string Filename;
        public byte[] BinaryData;
        public DownloadFlags Flags;
        public OnDownloadProcessDelegate DownloadProcess;
        public EncryptionType Encryption;
        public bool DoNotLoadApp;
        public string Password;

        private FullDownloadSettings()
        {
            Flags = DownloadFlags.PersistentTableOnFlash;
            // The default callback returns false for every report, so DownloadProcess is not null
            // even if the caller never sets one.
            DownloadProcess = (info) => { return false; };
            Encryption = EncryptionType.None;
            DoNotLoadApp = false;
            // Starts empty rather than null, so code reading it needs no null check.
            Password = string.Empty;
        }
        public FullDownloadSettings(string filename) : this()
        {
            Filename = filename;
        }
        public FullDownloadSettings(byte[] binaryData) : this()
        {
            BinaryData = binaryData;
        }
    }
}
