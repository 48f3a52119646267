namespace ObvaVex.Commissioning.Mobile.NFC.Messages
{
    /// <summary>
    /// A request to protect the NFC tag with a password.
    /// </summary>
    public class NFCSetPasswordMessage : NFCMessage
    {
        /// <summary>
        /// Gets or sets the password to set.
        /// </summary>
        public string Password { get; set; }

        public NFCSetPasswordMessage()
        {
            Operation = NFCOperation.SetPassword;
        }
    }
}
