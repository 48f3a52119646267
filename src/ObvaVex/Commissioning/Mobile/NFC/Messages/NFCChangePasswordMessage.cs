namespace ObvaVex.Commissioning.Mobile.NFC.Messages
{
    /// <summary>
    /// A request to change the password of the NFC tag.
    /// </summary>
    public class NFCChangePasswordMessage : NFCMessage
    {
        /// <summary>
        /// Gets or sets the current password.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets the new password.
        /// </summary>
        public string NewPassword { get; set; }

        public NFCChangePasswordMessage()
        {
            Operation = NFCOperation.ChangePassword;
        }
    }
}
