/*
 * Writes the workspace's stored Bluetooth LE password to the current channel under a loading
 * indicator and reports the result in a dialog. On success, the workspace is closed before the
 * confirmation is shown.
 */
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using ObvaVex.Communication;
using ObvaVex.Components.Services;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    public class SetBlePasswordViewModel : BaseMobileNavigableViewModel
    {
        public void SetBlePassword()
        {
            // Any other channel type ends the call without any feedback.
            if (!(MobileWorkspace.Channel is CommChannelBluetoothLE)) { return; }

            LoadingService.ExecuteOperationAsync(
                new LoadingOperation(RendarelStrings.PleaseWait, RendarelStrings.Bluetooth, 0, -1),
                () =>
                {
                    bool? result = (MobileWorkspace.Channel as CommChannelBluetoothLE).SetChannelPassword(MobileWorkspace.SetBlePassword);
                    // A null result ends silently, with neither a success dialog nor a failure
                    // dialog.
                    if (!result.HasValue) { return; }

                    if (result.Value)
                    {
                        MobileWorkspace.Close(true).ConfigureAwait(false);
                        DialogService.ShowMessage(new DialogMessageSettings(RendarelStrings.OperationComplete));
                        return;
                    }

                    DialogService.ShowMessage(new DialogMessageSettings(RendarelStrings.UnableToCompleteOperation));
                });
        }
    }
}
