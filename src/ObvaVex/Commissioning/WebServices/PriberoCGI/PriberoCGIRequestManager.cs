/*
 * Routes an incoming HTTP request to one of the CGI response services by looking for a known file
 * name anywhere in the URL path, then lets that service write the whole response.
 */
using ObvaVex.Commissioning.WebServices.PriberoCGI.Services;
using ObvaVex.Commissioning.WebServices.Contracts;
using System;
using System.Net;

namespace ObvaVex.Commissioning.WebServices.PriberoCGI
{
    public class PriberoCGIRequestManager : DisposableEntity, IRequestManager
    {
        public bool ManageRequest(HttpListenerContext context)
        {
            IPriberoCGIResponseService priberoCGIResponseService = null;
            // The checks use Contains and run in this order, so a path holding more than one of
            // the names goes to the first one matched.
            if (context.Request.Url.AbsolutePath.Contains("setvar.csv"))
            {
                priberoCGIResponseService = IoC.Instance.Resolve<SetVarService>();
            }
            else if (context.Request.Url.AbsolutePath.Contains("getvar.csv"))
            {
                priberoCGIResponseService = IoC.Instance.Resolve<GetVarService>();
            }
            else if(context.Request.Url.AbsolutePath.Contains("alarms.cgi"))
            {
                priberoCGIResponseService = IoC.Instance.Resolve<AlarmsCGIService>();
            }
            else if(context.Request.Url.AbsolutePath.Contains("getlogids.csv"))
            {
                priberoCGIResponseService = IoC.Instance.Resolve<GetLogIDsService>();
            }
            // Returns true once a service has written the response, and false when the path held
            // none of the names, in which case the response has not been touched.
            if(priberoCGIResponseService != null)
            {
                priberoCGIResponseService.ComposePriberoCGIResponse(context);
                return true;
            }
            return false;
        }
    }
}
