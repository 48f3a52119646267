/*
 * Wraps the active-alarm rows that AlarmsCGIService turns into CSV output.
 */
using System.Collections.Generic;

namespace ObvaVex.Commissioning.WebServices.PriberoCGI.DataModels.Response
{
    public class AlarmsGetActiveResponse
    {
        public IEnumerable<AlarmsGetActiveResult> result { get; set; }
    }
}
