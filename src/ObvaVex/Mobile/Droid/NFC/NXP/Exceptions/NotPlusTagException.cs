/*
 * Exception that AuthenticatePlus throws when Product is neither NTAG_I2C_1k nor NTAG_I2C_2k_Plus.
 */
namespace ObvaVex.Mobile.NFC.NXP.Exceptions {
    public class NotPlusTagException : System.Exception {

        public NotPlusTagException() : base() { }

        public NotPlusTagException(string message) : base(message) { }
    }
}
