/*
 * Returns the multistate text of one profile parameter. The parameter name is read from the
 * request, trimmed through AtviseUtilities, and looked up in the active profile. When the lookup
 * fails or gives a null parameter, result stays null in the reply.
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
    public class GetEnumDescriptionService : IAtviseResponseService
    {
        protected readonly WorkspaceDesignerViewModel workspaceDesignerViewModel;

        public GetEnumDescriptionService(WorkspaceDesignerViewModel workspaceDesignerViewModel)
        {
            this.workspaceDesignerViewModel =
                workspaceDesignerViewModel ?? throw new ArgumentNullException(nameof(workspaceDesignerViewModel));
        }

        public object ComposeAtviseResponse(HttpListenerRequest request)
        {
            var getMultistateTextValueResponse = new GetMultistateTextValueResponse();

            var getMultistateTextValueDAL = new GetMultistateTextValueRequestDAL();
            GetMultistateTextValueRequest getMultistateTextValueRequest =
                getMultistateTextValueDAL.ReadAtviseRequestData(request);

            // The request's name is replaced in place by its trimmed form, so lookup uses the
            // trimmed key, as the read and write services do.
            getMultistateTextValueRequest.paramName =
                AtviseUtilities.GetParameterTrimmedName(getMultistateTextValueRequest.paramName);

            // Both conditions must hold: the lookup must succeed and also yield a non-null
            // parameter before MultistateValue is read.
            if (workspaceDesignerViewModel.ActiveProfile.TryGetParameter(getMultistateTextValueRequest.paramName,
                    out ProfileParameter parameter) && parameter != null)
            {
                getMultistateTextValueResponse.result = parameter.MultistateValue;
            }

            return getMultistateTextValueResponse;
        }
    }
}
