/*
 * Reads one variable from the workspace's AtviseVars dictionary, the store SetVarService writes
 * to, and returns it as GetVarResponse.result.
 */
using System;
using System.Net;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response;

namespace ObvaVex.Commissioning.WebServices.Atvise.Services
{
    public class GetVarService : IAtviseResponseService
    {
        private WorkspaceDesignerViewModel WorkspaceDesignerViewModel { get; set; }

        public GetVarService(WorkspaceDesignerViewModel workspaceDesignerViewModel)
        {
            WorkspaceDesignerViewModel =
                workspaceDesignerViewModel ?? throw new ArgumentNullException(nameof(workspaceDesignerViewModel));
        }

        public object ComposeAtviseResponse(HttpListenerRequest request)
        {
            var setVarDal = new GetVarRequestDAL();
            GetVarRequest setVarRequest = setVarDal.ReadAtviseRequestData(request);
            return new GetVarResponse
            {
                result = GetVar(setVarRequest)
            };
        }

        /// <summary>
        /// Returns null both when no name was sent and when the name is absent. A variable stored
        /// as null therefore looks the same as a missing one.
        /// </summary>
        protected object GetVar(GetVarRequest request)
        {
            object currentValue = null;
            if (request.varName == null || !WorkspaceDesignerViewModel.AtviseVars.TryGetValue(request.varName, out currentValue))
            {
                return null;
            }

            return currentValue;
        }
    }
}
