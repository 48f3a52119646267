/*
 * Answers a server info query by the requested info name. Only ServerVersion is recognised. It
 * returns the platform service's assembly version, resolved through the IoC container, with error
 * 0 and an empty error string. Any other name yields error 501 and a message that includes the
 * unknown value.
 */
using System.Net;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response;
using ObvaVex.Components.Services;

namespace ObvaVex.Commissioning.WebServices.Atvise.Services
{
    public class GetServerInfoService : IAtviseResponseService
    {
        private WorkspaceDesignerViewModel WorkspaceDesignerViewModel { get; }
        public GetServerInfoService(WorkspaceDesignerViewModel workspaceDesignerViewModel)
        {
            this.WorkspaceDesignerViewModel = workspaceDesignerViewModel;
        }

        public object ComposeAtviseResponse(HttpListenerRequest request)
        {
            var getServerInfoDAL = new GetServerInfoDAL();
            GetServerInfoRequest getServerInfoRequest = getServerInfoDAL.ReadAtviseRequestData(request);

            // The match on infoName is exact and case-sensitive; a null infoName falls to the
            // default branch.
            switch (getServerInfoRequest.infoName)
            {
                case "ServerVersion":
                    // Replies are anonymous objects, so their property names serve directly as the
                    // JSON keys.
                    return new
                    {
                        result = IoC.Instance.Resolve<IPlatformService>().AssemblyVersion,
                        error = 0,
                        errorstring = ""
                    };
                default:
                    return new
                    {
                        error = 501,
                        errorstring = "[GetServerInfoRequest] Unhanded infoName: " + getServerInfoRequest.infoName
                    };
            }
        }
    }
}
