/*
 * Selects how data after the header is stored: plain, Rijndael or AES.
 */
namespace Zalmerio.CCFile
{
    public enum EncryptionMode
    {
        None = 0,
        Rijndael = 1,
        AES = 2
    }
}
