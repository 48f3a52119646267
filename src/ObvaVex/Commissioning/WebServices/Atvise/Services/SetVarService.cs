/*
 * Stores a client-supplied variable in the workspace's AtviseVars dictionary, where GetVarService
 * reads it back, and replies whether it was stored.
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
    public class SetVarService : IAtviseResponseService
    {
        private WorkspaceDesignerViewModel WorkspaceDesignerViewModel { get; set; }

        public SetVarService(WorkspaceDesignerViewModel workspaceDesignerViewModel)
        {
            WorkspaceDesignerViewModel =
                workspaceDesignerViewModel ?? throw new ArgumentNullException(nameof(workspaceDesignerViewModel));
        }

        public object ComposeAtviseResponse(HttpListenerRequest request)
        {
            var setVarDal = new SetVarRequestDAL();
            SetVarRequest setVarRequest = setVarDal.ReadAtviseRequestData(request);
            bool setVarResult = SetVar(setVarRequest);
            return new SetVarResponse
            {
                result = setVarResult
            };
        }

        /// <summary>
        /// Null, empty or whitespace-only names are rejected with false. Any other name is written
        /// through the indexer, so an existing entry is overwritten rather than causing a
        /// duplicate-key failure. The value is stored as sent, null included.
        /// </summary>
        protected bool SetVar(SetVarRequest request)
        {
            if (string.IsNullOrWhiteSpace(request.varName))
            {
                return false;
            }

            WorkspaceDesignerViewModel.AtviseVars[request.varName] = request.varValue;
            return true;
        }
    }
}
