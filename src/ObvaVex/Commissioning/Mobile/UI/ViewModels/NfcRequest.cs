/*
 * NFC request kinds: None is 0, Auth is 1, Read is 2 and Write is 3.
 */
namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    public enum NfcRequest
    {
        None,
        Auth,
        Read,
        Write
    }
}
