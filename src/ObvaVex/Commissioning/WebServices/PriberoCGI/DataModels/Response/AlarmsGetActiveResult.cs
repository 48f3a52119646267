/*
 * Flattens one Alarm into the id, name and timestamp strings of one CSV row for the getActive and
 * getAll actions.
 */
using ObvaVex.Commissioning.BusinessModels;

namespace ObvaVex.Commissioning.WebServices.PriberoCGI.DataModels.Response
{
    public class AlarmsGetActiveResult
    {
        #region Properties

        public string id { get; set; }

        public string name { get; set; }

        public string timestamp { get; set; }

        #endregion Properties

        public AlarmsGetActiveResult(Alarm alarm)
        {
            id = alarm.Code.Value;
            name = alarm.Code.Name;
            // The timestamp is the DATE member of the alarm's value union, formatted by that
            // member's own ToString.
            timestamp = alarm.TimeStamp.ValueUnion.Value.DATE.ToString();
        }
    }
}
