/*
 * Holds the per-parameter rows that SetVarService writes back as CSV.
 */
using System.Collections.Generic;

namespace ObvaVex.Commissioning.WebServices.PriberoCGI.DataModels.Response
{
    public class SetVarResponse
    {
        public IEnumerable<SetVarResult> result { get; set; }
    }
}
