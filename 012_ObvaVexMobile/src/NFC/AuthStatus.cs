/*
 * Lists the protection states that an INFCSource reports through IsProtected.
 */
namespace ObvaVex.Mobile.NFC
{
    public enum AuthStatus
    {
        Disabled,
        Unprotected,
        Authenticated,
        Protected_W,
        Protected_RW,
        Protected_W_SRAM,
        Protected_RW_SRAM
    }
}
