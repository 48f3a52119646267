/*
 * Answers a subscription request by checking each address against the active profile and reporting
 * one result per address, in request order. Nothing is recorded here for later updates; the reply
 * only says which names exist. A null address list gives an empty result array.
 */
using System;
using System.Collections.Generic;
using System.Net;
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response;

namespace ObvaVex.Commissioning.WebServices.Atvise.Services
{
    public class SubscribedataService : IAtviseResponseService
    {
        private readonly WorkspaceDesignerViewModel workspaceDesigner;

        public SubscribedataService(WorkspaceDesignerViewModel workspaceDesigner)
        {
            if (workspaceDesigner == null)
            {
                throw new ArgumentNullException(nameof(workspaceDesigner));
            }

            this.workspaceDesigner = workspaceDesigner;
        }


        public object ComposeAtviseResponse(HttpListenerRequest request)
        {
            var setVarDal = new SubscribedataRequestDAL();
            SubscribedataRequest subscribedataRequest = setVarDal.ReadAtviseRequestData(request);
            var setVarResponse = new SubscribedataResponse();

            var subscribedataResponseResults = new List<SubscribedataResponseResult>();
            if (subscribedataRequest.address != null)
            {
                for (int i = 0; i < subscribedataRequest.address.Length; i++)
                {
                    // Names are trimmed with AtviseUtilities as in the read and write services, so
                    // the check uses the same profile key they use.
                    string paramName = AtviseUtilities.GetParameterTrimmedName(subscribedataRequest.address[i]);
                    var result = new SubscribedataResponseResult();

                    subscribedataResponseResults.Add(result);

                    // A found name gets error 0 and an unknown one gets error 301. Example:
                    // addresses A (known) and B (unknown) give errors [0, 301].
                    if (workspaceDesigner.ActiveProfile.TryGetParameter(paramName,
                        out ProfileParameter parameter))
                    {
                        result.error = 0;
                    }
                    else
                    {
                        result.error = 301;
                    }
                }
            }

            setVarResponse.result = subscribedataResponseResults.ToArray();

            return setVarResponse;
        }
    }
}
