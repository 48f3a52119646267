/*
 * JSON reply about the last communication: an outcome enum written by name, a date written through
 * AtviseDateConverter, and a free-text status.
 */
using System;
using ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Converters;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response
{
    public class GetLastCommunicationStatusResponse
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public CurrentStatusResult result { get; set; }

        [JsonConverter(typeof(AtviseDateConverter))]
        public DateTime date { get; set; }

        public string status { get; set; }
    }
}
