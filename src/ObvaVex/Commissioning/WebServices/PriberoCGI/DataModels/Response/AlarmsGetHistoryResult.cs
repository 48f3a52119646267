/*
 * Turns one Alarm into an alarm-history CSV row with its time, code value, code name and event
 * text.
 */
using ObvaVex.Commissioning.BusinessModels;

namespace ObvaVex.Commissioning.WebServices.PriberoCGI.DataModels.Response
{
    public class AlarmsGetHistoryResult
    {
        #region Properties

        public string TIME { get; set; }
        public string ID { get; set; }
        public string NAME { get; set; }
        public string EVENT { get; set; }
        public string VAR1 { get; set; }
        public string VAR2 { get; set; }

        #endregion Properties

        public AlarmsGetHistoryResult(Alarm alarm)
        {
            TIME = alarm.TimeStamp.ValueUnion.Value.DATE.ToString();
            ID = alarm.Code.Value;
            NAME = alarm.Code.Name;
            // The integer in the status value union is cast to AlarmStatus, so EVENT holds that
            // enum member's name, or the bare number when no member has that value.
            EVENT = ((AlarmStatus)alarm.Status.ValueUnion.Value.INT).ToString();
        }
    }
}
