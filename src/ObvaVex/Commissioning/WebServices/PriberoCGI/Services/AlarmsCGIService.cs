/*
 * Answers the alarms.cgi endpoint: on a GET request it reads the action query value, runs the
 * matching alarm query or command on the workspace designer view model, and writes any query
 * results as CSV. The getActive, getHistory and getAll actions fill one or both response objects.
 * The resetAlarm and wipeHistory actions change alarm state and leave both objects null, so their
 * reply body is empty. WriteCsvReponse joins the active and history tables with a blank line when
 * both are present.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Commissioning.WebServices.PriberoCGI.DataModels.Response;
using ObvaVex.Utils;
using CsvHelper.Configuration;

namespace ObvaVex.Commissioning.WebServices.PriberoCGI.Services
{
    public class AlarmsCGIService : IPriberoCGIResponseService
    {
        /// <summary>
        /// Source of active alarms and history, and target of the reset and wipe commands, shared
        /// by every request this instance handles.
        /// </summary>
        private readonly WorkspaceDesignerViewModel workspaceDesigner;

        private const string ACTION = "action";
        private const string ID = "id";

        private const string GET_ACTIVE = "getActive";
        private const string GET_HISTORY = "getHistory";
        private const string GET_ALL = "getAll";
        private const string RESET_ALARM = "resetAlarm";
        private const string WIPE_HISTORY = "wipeHistory";

        /// <summary>
        /// Rejects a null view model up front so the request methods never need to check it.
        /// </summary>
        public AlarmsCGIService(WorkspaceDesignerViewModel workspaceDesigner)
        {
            if (workspaceDesigner == null)
            {
                throw new ArgumentNullException("workspaceDesigner");
            }
            this.workspaceDesigner = workspaceDesigner;
        }

        private AlarmsGetActiveResponse GetAlarmsGetActiveResponse()
        {
            // ToList reads the active alarms now instead of when the CSV is written.
            return new AlarmsGetActiveResponse { result = workspaceDesigner.GetActiveAlarms().Select(alarm => new AlarmsGetActiveResult(alarm)).ToList() };
        }

        private AlarmsGetHistoryResponse GetAlarmsGetHistoryResponse()
        {
            var temp = new List<DataModels.Response.AlarmsGetHistoryResult>();
            // History is sorted by timestamp value, newest first, before each alarm becomes a row.
            foreach (Alarm alarm in workspaceDesigner.GetAlarmsHistory().OrderByDescending(alarm => alarm.TimeStamp.Value))
            {
                temp.Add(new DataModels.Response.AlarmsGetHistoryResult(alarm));
            }
            return new AlarmsGetHistoryResponse() { result = temp};
        }

        private void WriteCsvReponse(AlarmsGetActiveResponse responseActive, AlarmsGetHistoryResponse responseHistory, TextWriter writer)
        {
            StringBuilder sb = new StringBuilder();

            CsvConfiguration csvConfig = CsvUtils.GetDefaultConfiguration();
            // Each table is written with its own header row, so a getAll reply contains two header
            // lines.
            csvConfig.HasHeaderRecord = true;

            if(responseActive != null)
            {
                sb.Append(responseActive.result.ToCsv(csvConfig));
            }
            
            if(responseHistory != null)
            {
                // The separator goes in only when the active part already added text, so a
                // getHistory reply starts directly with its header.
                if(sb.Length > 0)
                {
                    sb.Append("\r\n\r\n");
                }
                sb.Append(responseHistory.result.ToCsv(csvConfig));
            }
            // The body is built in memory and written at once; with both responses null an empty
            // string is written.
            writer.Write(sb.ToString());
        }


        public void ComposePriberoCGIResponse(HttpListenerContext context)
        {
            // Only GET requests are answered; for any other method no content type is set and
            // nothing is written here.
            if (context.Request.HttpMethod == "GET" && context.Request.QueryString.Count >= 0)
            {
                AlarmsGetActiveResponse responseActive = null;
                AlarmsGetHistoryResponse responseHistory = null;

                // A missing or unknown action matches no case, so both responses stay null and the
                // reply is an empty CSV body.
                switch (context.Request.QueryString[ACTION])
                {
                    case GET_ACTIVE:
                        {
                            responseActive = GetAlarmsGetActiveResponse();
                            break;
                        }
                    case GET_HISTORY:
                        {
                            responseHistory = GetAlarmsGetHistoryResponse();
                            break;
                        }
                    case GET_ALL:
                        {
                            responseActive = GetAlarmsGetActiveResponse();
                            responseHistory = GetAlarmsGetHistoryResponse();
                            break;
                        }
                    case RESET_ALARM:
                        {
                            string alarmIdentifier = context.Request.QueryString[ID];
                            // Without an id parameter every alarm is reset.
                            if (alarmIdentifier == null)
                            {
                                workspaceDesigner.ResetAlarms();
                                break;
                            }
                            int alarmId;
                            // A non-numeric id, such as id=abc, resets nothing and still gets an
                            // empty reply.
                            if (!int.TryParse(alarmIdentifier, out alarmId))
                            {
                                break;
                            }
                            workspaceDesigner.ResetAlarm(alarmId);
                            break;
                        }
                    case WIPE_HISTORY:
                        {
                            workspaceDesigner.WipeHistory();
                            break;
                        }
                }

                // Headers are set before the body is written.
                context.Response.ContentType = "text/csv";
                context.Response.ContentEncoding = Encoding.UTF8;

                // Disposing the writer flushes the CSV and closes the response output stream,
                // which completes the reply.
                using (StreamWriter streamWriter = new StreamWriter(context.Response.OutputStream, Encoding.UTF8))
                {
                    WriteCsvReponse(responseActive, responseHistory, streamWriter);
                }
            }
        }
    }
}
