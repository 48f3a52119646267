/*
 * Integrity check in header byte 3; Crc16 appends a two-byte footer.
 */
namespace Zalmerio.CCFile
{
    public enum VerifyMode
    {
        None = 0,
        Crc16 = 1,
        VerifyCRCContainer = Crc16
    }
}
