namespace ObvaVex.Commissioning.Mobile.NFC.DataModels
{
    /// <summary>
    /// A block of bytes of the NFC tag: the bytes read from, or to write at, an offset of the tag memory.
    /// </summary>
    public class NFCData
    {
        /// <summary>
        /// The offset of the block in the tag memory, in bytes.
        /// </summary>
        public uint Offset { get; set; }

        /// <summary>
        /// The bytes of the block (a field, so that a source can read into it as an out argument).
        /// </summary>
        public byte[] Data = new byte[0];
    }
}
