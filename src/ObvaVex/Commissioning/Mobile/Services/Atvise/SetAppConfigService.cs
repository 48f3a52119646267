/*
 * Applies a single UI setting sent from a screen. Only the "background-color" key is handled, and
 * it is stored on the mobile workspace after validation. Every other key, a non-mobile workspace
 * and any exception all give false.
 */
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Commissioning.WebServices.Atvise.Services;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.Services.Atvise
{
    /// <summary>
    /// Service that manages set configurations requests from Atvise screen.
    /// </summary>
    public class SetAppConfigService : BaseSetAppConfigService
    {
        protected override bool CreateRequestedViewModel(SetAppConfigRequest setAppConfigRequest)
        {
            try
            {
                var workspace = IoC.Instance.Resolve<WorkspaceDesignerViewModel>() as MobileWorkspace;
                if (workspace == null)
                    return false;
                switch (setAppConfigRequest.key)
                {
                    case "background-color":
                        try
                        {
                            // The value must parse to a colour other than Color.Default and
                            // consist only of hex digits after an optional '#'. "#FF8800" is
                            // accepted; "red" is rejected. A null value throws and is caught as
                            // false.
                            if (Color.FromHex(setAppConfigRequest.value) == Color.Default
                                || !System.Text.RegularExpressions.Regex.IsMatch(setAppConfigRequest.value, "^#?[0-9A-Fa-f]+$"))
                                return false;
                            // The value is stored exactly as received, including or omitting the
                            // '#'.
                            workspace.UIBackgroundColor = setAppConfigRequest.value;
                            return true;
                        }
                        catch
                        {
                            return false;
                        }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
    }
}
