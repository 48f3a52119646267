/*
 * Returns one attribute of a profile parameter, chosen by the paramInfo key. The name is trimmed
 * through AtviseUtilities and looked up in the active profile. The chosen attribute is written to
 * value, mostly as text. The reply starts as notFoundInfo and becomes found only when value ends
 * up non-null.
 */
using System;
using System.Net;
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response;

namespace ObvaVex.Commissioning.WebServices.Atvise.Services
{
    public class ParameterInfoService : IAtviseResponseService
    {
        private readonly WorkspaceDesignerViewModel workspaceDesignerViewModel;

        public ParameterInfoService(WorkspaceDesignerViewModel workspaceDesignerViewModel)
        {
            if (workspaceDesignerViewModel == null)
            {
                throw new ArgumentNullException(nameof(workspaceDesignerViewModel));
            }

            this.workspaceDesignerViewModel = workspaceDesignerViewModel;
        }

        public object ComposeAtviseResponse(HttpListenerRequest request)
        {
            var paramInfoRequestDAL = new ParameterInfoDAL();
            ParameterInfoRequest paramInfoRequest = paramInfoRequestDAL.ReadAtviseRequestData(request);

            var paramInfoResponse = new ParameterInfoResponse
            {
                result = ParameterInfoResponseResult.notFoundInfo
            };

            var parameterName = AtviseUtilities.GetParameterTrimmedName(paramInfoRequest.paramName);
            // The boolean result is not used; each case below reads parameter through ?. or a null
            // test instead.
            workspaceDesignerViewModel.ActiveProfile.TryGetParameter(parameterName, out ProfileParameter parameter);

            // Keys match exactly; an unknown key leaves value null, so the reply stays
            // notFoundInfo.
            switch (paramInfoRequest.paramInfo)
            {
                case "acronym":
                    paramInfoResponse.value = parameter?.Name;
                    break;
                case "dataType":
                    paramInfoResponse.value = parameter?.DataKind.ToString();
                    break;
                case "value":
                    paramInfoResponse.value = parameter?.Value;
                    break;
                // Boolean attributes are sent as their ToString text, for example True or False.
                case "isReadOnly":
                    paramInfoResponse.value = parameter?.ReadOnly.ToString();
                    break;
                case "defValue":
                    paramInfoResponse.value = parameter?.DefaultValue;
                    break;
                case "uomSymbol":
                    paramInfoResponse.value = parameter?.UoMSymbol;
                    break;
                case "descr":
                    paramInfoResponse.value = parameter?.Description;
                    break;
                // Min and max pass through two ?. steps, so a parameter without that limit also
                // gives null and notFoundInfo.
                case "min":
                    paramInfoResponse.value = parameter?.Min?.Value;
                    break;
                case "max":
                    paramInfoResponse.value = parameter?.Max?.Value;
                    break;
                case "isDirty":
                    paramInfoResponse.value = parameter?.IsModified.ToString();
                    break;
                // This is the one key that yields text for an unknown parameter: False, which
                // still makes the reply found.
                case "isVisible":
                    paramInfoResponse.value = (parameter != null).ToString();
                    break;
            }

            // Any non-null value counts as found, including an empty string.
            if (paramInfoResponse.value != null)
            {
                paramInfoResponse.result = ParameterInfoResponseResult.found;
            }

            return paramInfoResponse;
        }
    }
}
