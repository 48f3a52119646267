/*
 * Holds the parameter rows that GetVarService serializes to CSV.
 */
using System.Collections.Generic;

namespace ObvaVex.Commissioning.WebServices.PriberoCGI.DataModels.Response
{
    public class GetVarResponse
    {
        public IEnumerable<GetVarResult> result { get; set; }
    }
}
