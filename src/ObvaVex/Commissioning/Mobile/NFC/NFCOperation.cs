/*
 * NFC operations, with eleven requests followed by eleven matching Performed members in the same
 * order. Because the values are implicit, each Performed member equals its request plus 11; for
 * example, Auth is 0 and AuthPerformed is 11.
 */
namespace ObvaVex.Commissioning.Mobile.NFC
{
    public enum NFCOperation
    {
        Auth,
        ReadHeader,
        ReadParametersData,
        ReadHeaderAndCacheData,
        ReadCachedParametersData,
        Write,
        WriteHeader,
        WriteAllData,

        SetPassword,
        ChangePassword,
        RemovePassword,

        AuthPerformed,
        ReadHeaderPerformed,
        ReadParametersDataPerformed,
        ReadHeaderAndCacheDataPerformed,
        ReadCachedParametersDataPerformed,
        WritePerformed,
        WriteHeaderPerformed,
        WriteAllDataPerformed,

        SetPasswordPerformed,
        ChangePasswordPerformed,
        RemovePasswordPerformed,
    }
}
