/*
 * Declares a service that answers a request by working on the whole HttpListenerContext, with no
 * return value.
 */
using System.Net;

namespace ObvaVex.Commissioning.WebServices.PriberoCGI.Services
{
    public interface IPriberoCGIResponseService
    {
        void ComposePriberoCGIResponse(HttpListenerContext context);
    }
}
