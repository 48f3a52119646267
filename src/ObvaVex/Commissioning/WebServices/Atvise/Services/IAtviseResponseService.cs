using System.Net;

namespace ObvaVex.Commissioning.WebServices.Atvise.Services
{
    /// <summary>
    /// This interface specifies the methods provided by the service that handlesr responses to the requests of an atvise client.
    /// </summary>
    public interface IAtviseResponseService
    {
        object ComposeAtviseResponse(HttpListenerRequest request);
    }
}
