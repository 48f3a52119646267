/*
 * Wraps the alarm-history rows, in the order AlarmsCGIService builds them, for CSV output.
 */
using System.Collections.Generic;

namespace ObvaVex.Commissioning.WebServices.PriberoCGI.DataModels.Response
{
    public class AlarmsGetHistoryResponse
    {
        public IEnumerable<AlarmsGetHistoryResult> result { get; set; }
    }
}
