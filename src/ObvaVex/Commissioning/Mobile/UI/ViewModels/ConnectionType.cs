/*
 * Connection kinds, numbered from none as 0 through nfc, bluetooth and wifi to remote as 4.
 */
namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    public enum ConnectionType
    {
        none,
        nfc,
        bluetooth,
        wifi,
        remote,
    }
}
