using System.Net;

namespace ObvaVex.Commissioning.WebServices.Atvise.Services
{
    /// <summary>
    /// Base of the service that manages export device info requests from web.
    /// </summary>
    public abstract class BaseExportDeviceInfoService : IAtviseResponseService
    {
        protected abstract void ExecuteExportDeviceInfo();

        public object ComposeAtviseResponse(HttpListenerRequest request)
        {
            ExecuteExportDeviceInfo();

            return new
            {
                result = true
            };
        }
    }
}
