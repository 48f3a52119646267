namespace ObvaVex.Commissioning.Mobile.NFC.Messages
{
    /// <summary>
    /// A request to the NFC tag, kept pending by the manager until the tag is near.
    /// </summary>
    public abstract class NFCMessage
    {
        /// <summary>
        /// Gets or sets the operation to perform, or the one performed.
        /// </summary>
        public NFCOperation Operation { get; set; }

        /// <summary>
        /// Gets or sets the error of the last tag access; null or empty when none.
        /// </summary>
        public string Error { get; set; }
    }
}
