using ObvaVex.Commissioning.Mobile.DataModels.NFC;
using System;

namespace ObvaVex.Commissioning.Mobile.NFC.Events
{
    /// <summary>
    /// Event data holding the header read from the NFC tag.
    /// </summary>
    public class NFCHeaderEventArg : EventArgs
    {
        /// <summary>
        /// Gets the header read from the tag.
        /// </summary>
        public NFCHeader NfcHeader { get; }

        public NFCHeaderEventArg(NFCHeader nfcHeader)
        {
            NfcHeader = nfcHeader;
        }
    }
}
