/*
 * Asks the user for a new Bluetooth LE device name and checks that it is at most 16 UTF-8 bytes.
 * It then writes the name through the workspace under a loading indicator and shows the outcome.
 * Legacy targets are written directly, while other targets run the write inside the active runtime
 * target's master protocol action.
 */
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using ObvaVex.Communication;
using ObvaVex.Components.Services;
using ObvaVex.Targeting.BusinessModels;
using System.Text;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    public class SetDeviceNameViewModel : BaseMobileNavigableViewModel
    {
        public void SetDeviceName()
        {
            if (!(MobileWorkspace.Channel is CommChannelBluetoothLE bleChannel)) { return; }

            string name = DialogService.RequestInput(new DialogInputSettings(RendarelStrings.NewDeviceNameRequest,
                                                                            placeHolder: RendarelStrings.Name,
                                                                            validate: Validate));
            // A null reply ends the call before any loading or write.
            if (name == null) { return; }

            LoadingService.ExecuteOperationAsync(
                new LoadingOperation(RendarelStrings.PleaseWait, RendarelStrings.Loading, 0, -1),
                () =>
                {
                    // Stays false when the active target is missing or is not a RuntimeTarget, so
                    // a skipped write is reported as a failure.
                    bool operationResult = false;
                    if (MobileWorkspace.LegacyTarget)
                    {
                        operationResult = MobileWorkspace.SetBleName(name);
                    }
                    else
                    {
                        (MobileWorkspace?.TargetsManager?.ActiveTarget as RuntimeTarget)?.Master.ExectuteSafeProtoAction(() =>
                        {
                            operationResult = MobileWorkspace.SetBleName(name);
                        });
                    }

                    DialogService.ShowMessageAsync(new DialogMessageSettings(operationResult ? RendarelStrings.OperationComplete : RendarelStrings.UnableToCompleteOperation), 2000);
                });
        }

        private string Validate(string name)
        {
            // A null name counts as empty. Sixteen ASCII letters pass at 16 bytes, but nine 'é'
            // characters fail at 18 bytes. Returning null means the name is accepted.
            if (Encoding.UTF8.GetByteCount(name ?? string.Empty) > 16)
            {
                return RendarelStrings.NameTooLong;
            }

            return null;
        }
    }
}
