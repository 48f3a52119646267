using ObvaVex.Commissioning.Mobile.NFC.DataModels;
using System.Collections.Generic;

namespace ObvaVex.Commissioning.Mobile.NFC.Messages
{
    /// <summary>
    /// A request to write blocks of bytes to the NFC tag.
    /// </summary>
    public class NFCWriteMessage : NFCMessage
    {
        /// <summary>
        /// Gets or sets the length of the data composed for the write, in bytes.
        /// </summary>
        public uint DataLen { get; set; }

        /// <summary>
        /// Gets or sets the blocks to write, each at its offset of the tag.
        /// </summary>
        public IList<NFCData> NFCDatas { get; set; } = new List<NFCData>();
    }
}
