using System.Net;
using ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;

namespace ObvaVex.Commissioning.WebServices.Atvise.Services
{
    /// <summary>
    /// Base of the service that manages set configurations requests from Atvise screen.
    /// </summary>
    public abstract class BaseSetAppConfigService : IAtviseResponseService
    {
        protected abstract bool CreateRequestedViewModel(SetAppConfigRequest setAppConfigRequest);

        public object ComposeAtviseResponse(HttpListenerRequest request)
        {
            var setAppConfigDAL = new SetAppConfigDAL();
            SetAppConfigRequest setAppConfigRequest = setAppConfigDAL.ReadAtviseRequestData(request);

            return new
            {
                result = CreateRequestedViewModel(setAppConfigRequest)
            };
        }
    }
}
