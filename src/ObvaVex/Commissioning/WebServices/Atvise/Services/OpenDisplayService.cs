/*
 * Handles a request to open a display. It parses the request, passes it to the AtviseManager as a
 * notification, pushes the display name onto the manager's display stack, and replies shown.
 */
using System;
using System.Net;
using ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response;

namespace ObvaVex.Commissioning.WebServices.Atvise.Services
{
    public class OpenDisplayService : IAtviseResponseService
    {
        private readonly AtviseManager atviseManager;

        public OpenDisplayService(AtviseManager atviseManager)
        {
            if (atviseManager == null)
            {
                throw new ArgumentNullException(nameof(atviseManager));
            }

            this.atviseManager = atviseManager;
        }

        public object ComposeAtviseResponse(HttpListenerRequest request)
        {
            var openDisplayDal = new OpenDisplayDAL();
            OpenDisplayRequest request1 = openDisplayDal.ReadAtviseRequestData(request);

            // The notification receives the whole parsed request, while the stack receives only
            // its display name.
            atviseManager.NotifyOpenDisplayRequested(request1);

            atviseManager.AddDisplayToStack(request1.displayName);

            // The reply is shown in every case; nothing returned by the two manager calls is
            // checked.
            var response = new OpenDisplayResponse
            {
                result = NavigateToResponseResult.shown
            };

            return response;
        }
    }
}
