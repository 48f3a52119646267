/*
 * Asks the user to confirm disconnecting, and on Yes closes the mobile workspace.
 */
using GalaSoft.MvvmLight.Command;
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using ObvaVex.Components.Services;
using System.Threading.Tasks;

using static ObvaVex.Commissioning.Mobile.Resources.ApplicaStrings;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    public class LogoutViewModel : BaseMobileNavigableViewModel
    {
        #region Methods

        public void Logout()
        {
            // GetResult blocks the caller until Close(true) finishes and rethrows any exception it
            // raises.
            if (DialogService.ShowMessage(new DialogMessageSettings(DisconnectRequest, Warning, DialogMessageType.Question, DialogButton.YesNo)) == DialogResult.Yes)
                MobileWorkspace.Close(true).GetAwaiter().GetResult();
        }

        #endregion
    }
}
