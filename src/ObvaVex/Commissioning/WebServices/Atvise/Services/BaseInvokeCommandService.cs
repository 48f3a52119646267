using System.Net;
using ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response;

namespace ObvaVex.Commissioning.WebServices.Atvise.Services
{
    /// <summary>
    /// Base of the service that manages invoke command requests from Atvise screen.
    /// </summary>
    public abstract class BaseInvokeCommandService : IAtviseResponseService
    {
        protected abstract InvokeCommandResponse ComposeAtviseResponse(InvokeCommandRequest invokeCommandRequest);

        public object ComposeAtviseResponse(HttpListenerRequest request)
        {
            var invokeCommandDAL = new InvokeCommandDAL();
            InvokeCommandRequest invokeCommandRequest = invokeCommandDAL.ReadAtviseRequestData(request);

            return ComposeAtviseResponse(invokeCommandRequest);
        }
    }
}
