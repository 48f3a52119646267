/*
 * Subclasses BaseNFCManager without adding or overriding anything.
 */
using ObvaVex.Commissioning.Mobile.NFC;

namespace ObvaVex.Commissioning.Mobile.Services
{
    public class DefaultNFCManager : BaseNFCManager
    {

    }
}
