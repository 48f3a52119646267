/*
 * JSON reply whose result enum is written by member name, not number, through StringEnumConverter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response
{
    public class CurrentStatusResponse
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public CurrentStatusResult result { get; set; }
    }
}
