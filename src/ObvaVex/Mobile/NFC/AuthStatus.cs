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
        Protected_RW_SRAM,
        None,
        NotProtected,
        NotProtectedButCanSet,
        ProtectedCanAuth,
        ProtectedCanDeauth,
        ProtectedCanAccess,
        ProtectedCanNotAccess,
        SetPwdRequired,
        SetNotRequired,
        ProtAutoDataMemFrom4,
        ProtFullDataMemFrom4,
        ProtAutoAllMem,
        ProtFullAllMem,
        UnprotAll
    }
}
