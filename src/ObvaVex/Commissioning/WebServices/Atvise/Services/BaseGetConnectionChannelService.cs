using System;
using System.Net;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response;

namespace ObvaVex.Commissioning.WebServices.Atvise.Services
{
    /// <summary>
    /// Base of the service that manages get connection channel requests from Atvise screen.
    /// </summary>
    public abstract class BaseGetConnectionChannelService : IAtviseResponseService
    {
        protected readonly WorkspaceDesignerViewModel workspaceDesignerViewModel;

        protected BaseGetConnectionChannelService(WorkspaceDesignerViewModel workspaceDesignerViewModel)
        {
            this.workspaceDesignerViewModel =
                workspaceDesignerViewModel ?? throw new ArgumentNullException(nameof(workspaceDesignerViewModel));
        }

        protected abstract string GetConnectionChannel();

        public object ComposeAtviseResponse(HttpListenerRequest request)
        {
            return new GetConnectionChannelResponse
            {
                result = GetConnectionChannel()
            };
        }
    }
}
