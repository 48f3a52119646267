using System;
using System.Net;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;

namespace ObvaVex.Commissioning.WebServices.Atvise.Services
{
    /// <summary>
    /// Base of the service that manages get device info requests from Atvise screen.
    /// </summary>
    public abstract class BaseDeviceInfoService : IAtviseResponseService
    {
        protected WorkspaceDesignerViewModel WorkspaceDesignerViewModel { get; }

        protected BaseDeviceInfoService(WorkspaceDesignerViewModel workspaceDesignerViewModel)
        {
            WorkspaceDesignerViewModel =
                workspaceDesignerViewModel ?? throw new ArgumentNullException(nameof(workspaceDesignerViewModel));
        }

        public abstract string GetDeviceName();

        public object ComposeAtviseResponse(HttpListenerRequest request)
        {
            var getDeviceInfoDAL = new GetDeviceInfoDAL();
            GetDeviceInfoRequest getDeviceInfoRequest = getDeviceInfoDAL.ReadAtviseRequestData(request);

            switch (getDeviceInfoRequest.infoName)
            {
                case "DeviceName":
                    return new
                    {
                        result = GetDeviceName(),
                        error = 0,
                        errorstring = ""
                    };
                default:
                    return new
                    {
                        error = 501,
                        errorstring = "[GetDeviceInfoRequest] Unhandled infoName: " + getDeviceInfoRequest.infoName
                    };
            }
        }
    }
}
