using System;
using System.Net;
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response;

namespace ObvaVex.Commissioning.WebServices.Atvise.Services
{
    /// <summary>
    /// Base of the service that manages edit parameter requests from Atvise screen.
    /// </summary>
    public abstract class BaseEditParameterService : IAtviseResponseService
    {
        protected readonly WorkspaceDesignerViewModel workspaceDesignerViewModel;

        protected BaseEditParameterService(WorkspaceDesignerViewModel workspaceDesignerViewModel)
        {
            this.workspaceDesignerViewModel =
                workspaceDesignerViewModel ?? throw new ArgumentNullException(nameof(workspaceDesignerViewModel));
        }

        protected abstract void ShowEditParameterView(ProfileParameter parameter);

        public object ComposeAtviseResponse(HttpListenerRequest request)
        {
            var editParameterRequestDAL = new EditParameterRequestDAL();
            EditParameterRequest editParameterRequest = editParameterRequestDAL.ReadAtviseRequestData(request);

            var editParameterResponse = new EditParameterResponse
            {
                result = EditParameterResponseResult.notFoundParam
            };

            var parameterName = AtviseUtilities.GetParameterTrimmedName(editParameterRequest.paramName);
            if (workspaceDesignerViewModel.ActiveProfile.TryGetParameter(parameterName, out ProfileParameter parameter))
            {
                ShowEditParameterView(parameter);
                editParameterResponse.result = EditParameterResponseResult.found;
            }

            return editParameterResponse;
        }
    }
}
