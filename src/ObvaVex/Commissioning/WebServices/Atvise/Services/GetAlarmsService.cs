/*
 * Answers an alarm query. It reads two request flags, then converts the workspace's active alarms,
 * its alarm history, or both into AtviseAlarm entries. Each entry's start is the alarm's own
 * timestamp. Its end is searched for in the full alarm list as the earliest later entry with the
 * same code and status 1. A list that is not requested stays as the empty array set by the
 * response constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Request;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response;
using ObvaVex.Targeting;

namespace ObvaVex.Commissioning.WebServices.Atvise.Services
{
    public class GetAlarmsService : IAtviseResponseService
    {
        private readonly WorkspaceDesignerViewModel workspaceDesigner;

        public GetAlarmsService(WorkspaceDesignerViewModel workspaceDesigner)
        {
            if (workspaceDesigner == null)
            {
                throw new ArgumentNullException(nameof(workspaceDesigner));
            }

            this.workspaceDesigner = workspaceDesigner;
        }

        public object ComposeAtviseResponse(HttpListenerRequest request)
        {
            var getAlarmsRequestDAL = new GetAlarmsRequestDAL();
            GetAlarmsRequest getAlarmsRequest = getAlarmsRequestDAL.ReadAtviseRequestData(request);

            var getAlarmsResponse = new GetAlarmsResponse();

            // Each flag is tested on its own, so one request can get active, history, both or
            // neither.
            if (getAlarmsRequest.getActive)
            {
                IEnumerable<Alarm> activeAlarms = workspaceDesigner.GetActiveAlarms();
                var active = new List<AtviseAlarm>(activeAlarms.Count());

                foreach (Alarm activeAlarm in activeAlarms)
                {
                    // GetAlarms is called again for every converted alarm, so the full list is
                    // fetched once per entry.
                    active.Add(CreateAtviseAlarm(activeAlarm, workspaceDesigner.GetAlarms()));
                }

                getAlarmsResponse.active = active.ToArray();
            }

            if (getAlarmsRequest.getHistory)
            {
                IEnumerable<Alarm> historyAlarms = workspaceDesigner.GetAlarmsHistory();
                var history = new List<AtviseAlarm>(historyAlarms.Count());

                foreach (Alarm historyAlarm in historyAlarms)
                {
                    history.Add(CreateAtviseAlarm(historyAlarm, workspaceDesigner.GetAlarms()));
                }

                getAlarmsResponse.history = history.ToArray();
            }

            return getAlarmsResponse;
        }

        private static AtviseAlarm CreateAtviseAlarm(Alarm alarm, IEnumerable<Alarm> alarms)
        {
            // For end, all alarms are ordered by timestamp text. The first one kept has the same
            // code, a timestamp that string.Compare ranks after this one (any positive result is
            // >= 1), and status 1. Example: code 7 raised at T1, with later code 7 entries at T2
            // and T3 both status 1, gets T2's date as its end. If nothing matches, end is
            // DateAndTime.MinValue.
            var atviseAlarm = new AtviseAlarm
            {
                code = Convert.ToInt32(alarm.Code.Value),
                end = alarms
                    .OrderBy(a => a.TimeStamp.Value)
                    .FirstOrDefault(a => a.Code.Value == alarm.Code.Value &&
                                         string.Compare(a.TimeStamp.Value, alarm.TimeStamp.Value) >= 1 &&
                                         a.Status?.ValueUnion?.INT == 1)?
                    .TimeStamp.ValueUnion.Value.DATE ?? DateAndTime.MinValue,
                start = alarm.TimeStamp.ValueUnion.Value.DATE
            };

            return atviseAlarm;
        }
    }
}
