/*
 * Outcome codes for checking a binary file; Ok is zero, the rest follow in order.
 */
namespace ObvaVex.Targeting
{
    public enum BinaryFileInfoError
    {
        Ok = 0,
        NotSelected,
        FileDoesNotExist,
        Invalid,
        CrcMismatch,
        HeaderInvalid,
        SizeMismatch
    }
}
