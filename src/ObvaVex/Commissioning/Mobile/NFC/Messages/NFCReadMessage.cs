using ObvaVex.Commissioning.Mobile.NFC.DataModels;

namespace ObvaVex.Commissioning.Mobile.NFC.Messages
{
    /// <summary>
    /// A request to read bytes of the NFC tag; the bytes read are kept in <see cref="NFCData"/>.
    /// </summary>
    public class NFCReadMessage : NFCMessage
    {
        /// <summary>
        /// Gets or sets the offset to read from, in bytes.
        /// </summary>
        public int Offset { get; set; }

        /// <summary>
        /// Gets or sets the number of bytes to read.
        /// </summary>
        public uint DataLen { get; set; }

        /// <summary>
        /// Gets the bytes read.
        /// </summary>
        public NFCData NFCData { get; } = new NFCData();
    }
}
