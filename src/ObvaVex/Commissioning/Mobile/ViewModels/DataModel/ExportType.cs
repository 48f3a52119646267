/*
 * Export destinations: SaveLocally is 0, SendEmail is 1 and ShareWith is 2.
 */
namespace ObvaVex.Commissioning.Mobile.ViewModels.DataModel
{
    public enum ExportType
    {
        SaveLocally,
        SendEmail,
        ShareWith
    }
}
