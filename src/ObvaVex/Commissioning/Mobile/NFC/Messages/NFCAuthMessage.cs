namespace ObvaVex.Commissioning.Mobile.NFC.Messages
{
    /// <summary>
    /// A request to authenticate on the NFC tag.
    /// </summary>
    public class NFCAuthMessage : NFCMessage
    {
        public NFCAuthMessage()
        {
            Operation = NFCOperation.Auth;
        }
    }
}
