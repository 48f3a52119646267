using System;
using System.Net;

namespace ObvaVex.Commissioning.WebServices.Contracts
{
    /// <summary>
    /// This interface specifies the request manager which handles the
    /// interaction between the webserver and the request manager service.
    /// This interface specifies what the request manager is in charge of
    /// and what methods does it provide. It inherits the dispose method.
    /// </summary>
    public interface IRequestManager:IDisposable
    {
        bool ManageRequest(HttpListenerContext context);
    }
}
