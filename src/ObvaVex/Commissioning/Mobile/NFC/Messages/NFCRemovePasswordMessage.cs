namespace ObvaVex.Commissioning.Mobile.NFC.Messages
{
    /// <summary>
    /// A request to remove the password of the NFC tag.
    /// </summary>
    public class NFCRemovePasswordMessage : NFCMessage
    {
        /// <summary>
        /// Gets or sets the current password.
        /// </summary>
        public string Password { get; set; }

        public NFCRemovePasswordMessage()
        {
            Operation = NFCOperation.RemovePassword;
        }
    }
}
