/*
 * Answers an information query with a new InfoResult built by its parameterless constructor,
 * ignoring the request and reading no shared state.
 */
using System.Net;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response;

namespace ObvaVex.Commissioning.WebServices.Atvise.Services
{
    public class InformationService : IAtviseResponseService
    {
        public object ComposeAtviseResponse(HttpListenerRequest request)
        {
            return new InfoResult();
        }
    }
}
