/*
 * Opens the popup editor for a parameter from a screen request, but only when the parameter
 * exists, holds a value and is not read-only; otherwise the request is ignored.
 */
using ObvaVex.Targeting;
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Commissioning.WebServices.Atvise.Services;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.Mobile.Services.Contracts;

namespace ObvaVex.Commissioning.Mobile.Services.Atvise
{
    /// <summary>
    /// Service that manages edit parameters requests from Atvise screen.
    /// </summary>
    public class EditParameterService : BaseEditParameterService
    {
        public EditParameterService(WorkspaceDesignerViewModel workspaceDesignerViewModel) : base(workspaceDesignerViewModel) { }


        protected override void ShowEditParameterView(ProfileParameter parameter)
        {
            if (parameter != null)
            {
                // Parameters without a ValueUnion value or marked ReadOnly never reach
                // IPopupService.EditParam.
                if (parameter.ValueUnion.HasValue && !parameter.ReadOnly)
                {
                    IoC.Instance.Resolve<IPopupService>().EditParam(parameter);
                }
            }
        }
    }
}
