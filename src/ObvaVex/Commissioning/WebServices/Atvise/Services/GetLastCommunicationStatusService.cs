/*
 * Reports the latest communication status without reading the request. The result is always
 * processed, and status and date are copied from the CommunicationStatusService given at
 * construction.
 */
using System.Net;
using ObvaVex.Commissioning.Services;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response;

namespace ObvaVex.Commissioning.WebServices.Atvise.Services
{
    public class GetLastCommunicationStatusService : IAtviseResponseService
    {
        protected CommunicationStatusService CommunicationStatusService { get; }

        /// <summary>
        /// No null check is made here, so a null argument surfaces only when the first response is
        /// composed.
        /// </summary>
        public GetLastCommunicationStatusService(CommunicationStatusService communicationStatusService)
        {
            CommunicationStatusService = communicationStatusService;
        }

        public object ComposeAtviseResponse(HttpListenerRequest request)
        {
            return new GetLastCommunicationStatusResponse
            {
                result = CurrentStatusResult.processed,
                status = CommunicationStatusService.LastStatus,
                date = CommunicationStatusService.LastEditTime
            };
        }
    }
}
