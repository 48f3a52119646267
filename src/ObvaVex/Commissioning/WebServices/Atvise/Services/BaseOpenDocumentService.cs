using System.Net;
using ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response;

namespace ObvaVex.Commissioning.WebServices.Atvise.Services
{
    /// <summary>
    /// Base of the service that manages open document requests from Atvise screen.
    /// </summary>
    public abstract class BaseOpenDocumentService : IAtviseResponseService
    {
        protected abstract bool CreateRequestedViewModel(OpenDocumentRequest openDocumentRequest);

        public object ComposeAtviseResponse(HttpListenerRequest request)
        {
            var openDocumentDAL = new OpenDocumentDAL();
            OpenDocumentRequest openDocumentRequest = openDocumentDAL.ReadAtviseRequestData(request);

            return new OpenDocumentResponse
            {
                result = CreateRequestedViewModel(openDocumentRequest)
                    ? OpenDocumentResponseResult.found
                    : OpenDocumentResponseResult.notFoundPath
            };
        }
    }
}
