/*
 * Answers the getlogids.csv endpoint with the fixed body [] labelled as UTF-8 CSV, whatever the
 * request method or query string.
 */
using System.Net;
using System.Text;
using System.IO;

namespace ObvaVex.Commissioning.WebServices.PriberoCGI.Services
{
    public class GetLogIDsService : IPriberoCGIResponseService
    {
        private const string ACTION = "action";

        private const string GET_ACTIVE = "getActive";
        private const string GET_HISTORY = "getHistory";
        private const string GET_ALL = "getAll";
        private const string RESET_ALARM = "resetAlarm";
        private const string WIPE_HISTORY = "wipeHistory";

        /// <summary>
        /// The reply never depends on the request; only the response headers and body are set.
        /// </summary>
        public void ComposePriberoCGIResponse(HttpListenerContext context)
        {
            string response = "[]";

            Encoding encoding = Encoding.UTF8;
            context.Response.ContentType = "text/csv";
            context.Response.ContentEncoding = encoding;
            // Disposing the writer flushes the two characters and closes the response stream,
            // which completes the reply.
            using (StreamWriter streamWriter = new StreamWriter(context.Response.OutputStream, encoding))
            {
                streamWriter.Write(response);
            }
        }
    }
}
