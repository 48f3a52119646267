/*
 * Writes the current time to the device after three gates: the first monitoring pass must be
 * complete, no watched parameter may have pending edits, and the user must confirm. The write runs
 * as a loading operation, and then the connection is checked. If the connection has dropped, an
 * NFC write popup is shown instead of a result message.
 */
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using ObvaVex.Components.Services;
using ObvaVex.Utils;
using System;
using System.Linq;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    public class SetTimeViewModel : BaseMobileNavigableViewModel
    {
        public void SetTime()
        {
            if (!MobileWorkspace.FirstMonitoringCompleted)
            {
                DialogService.ShowMessage(
                    new DialogMessageSettings(RendarelStrings.InitializingParameters, options: DialogButton.Cancel));
                return;
            }

            // A parameter blocks the write only when it is both modified and watched; unwatched
            // edits do not stop it.
            if (MobileWorkspace.ActiveProfile.Parameters.Where(parameter => parameter.IsModified && parameter.Watch != null).ToList().Count > 0)
            {
                DialogService.ShowMessage(
                     new DialogMessageSettings(RendarelStrings.UnableToCompleteOperation + Environment.NewLine + RendarelStrings.PleaseApplyOrRevertChanges, options: DialogButton.Cancel));
                return;
            }

            var action = DialogService.ShowMessage(new DialogMessageSettings(RendarelStrings.SetTimeRequest,
                                                                             messageType: DialogMessageType.Confirm,
                                                                             options: DialogButton.YesNo));
            // Any answer other than Yes cancels without writing.
            if (action != DialogResult.Yes) { return; }

            // Set inside the loading action and read later to choose the final message.
            bool success = false;
            LoadingOperation loadingTask = new LoadingOperation(RendarelStrings.PleaseWait, RendarelStrings.Loading, 100, -1);
            LoadingService.ExecuteOperation(loadingTask, () =>
            {
                success = MobileWorkspace.SetCurrentTime();
            });
            TaskUtils.Delay(250);

            // When the connection is gone, the result dialog is skipped even if success was set,
            // and the popup asks for an NFC write.
            if (!MobileWorkspace.IsConnectionAlive)
            {
                NfcPopupViewModel nfcPopup = IoC.Instance.Resolve<NfcPopupViewModel>();
                nfcPopup.Title = RendarelStrings.ApproachNFCToWrite;
                nfcPopup.NfcRequest = NfcRequest.Write;
                nfcPopup.Appear();
                return;
            }

            // Success shows an information message, and failure shows an error message with the
            // UnknownError text.
            DialogService.ShowMessageAsync(new DialogMessageSettings(success ? RendarelStrings.Saved : RendarelStrings.UnknownError, messageType: success ? DialogMessageType.Information : DialogMessageType.Error), 2000);
        }
    }
}
