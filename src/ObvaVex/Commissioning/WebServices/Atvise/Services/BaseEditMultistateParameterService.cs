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
    /// Base of the service that manages edit multistate parameter requests from Atvise screen.
    /// </summary>
    public abstract class BaseEditMultistateParameterService : IAtviseResponseService
    {
        private const char LIST_SEPARATOR = ';';

        protected readonly WorkspaceDesignerViewModel workspaceDesignerViewModel;

        protected BaseEditMultistateParameterService(WorkspaceDesignerViewModel workspaceDesignerViewModel)
        {
            this.workspaceDesignerViewModel =
                workspaceDesignerViewModel ?? throw new ArgumentNullException(nameof(workspaceDesignerViewModel));
        }

        protected abstract void ShowEditMultistateParameterView(ProfileParameter profileParameter, string[] index, string[] values);

        public object ComposeAtviseResponse(HttpListenerRequest request)
        {
            var editMultistateParameterRequestDAL = new EditMultistateParameterRequestDAL();
            EditMultistateParameterRequest editMultistateParameterRequest =
                editMultistateParameterRequestDAL.ReadAtviseRequestData(request);

            var editMultistateParameterResponse = new EditMultistateParameterResponse
            {
                result = EditMultistateParameterResponseResult.notFoundParam
            };

            var parameterName = AtviseUtilities.GetParameterTrimmedName(editMultistateParameterRequest.paramName);
            if (workspaceDesignerViewModel.ActiveProfile.TryGetParameter(parameterName, out ProfileParameter parameter))
            {
                string[] index = editMultistateParameterRequest.index?.Split(LIST_SEPARATOR) ?? new string[0];
                string[] values = editMultistateParameterRequest.values?.Split(LIST_SEPARATOR) ?? new string[0];

                ShowEditMultistateParameterView(parameter, index, values);
                editMultistateParameterResponse.result = EditMultistateParameterResponseResult.found;
            }

            return editMultistateParameterResponse;
        }
    }
}
