/*
 * JSON shape of one alarm: a numeric code plus start and end times, which AtviseDateConverter
 * writes in place of the default date format.
 */
using System;
using ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Converters;
using Newtonsoft.Json;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response
{
    public class AtviseAlarm
    {
        public int code { get; set; }

        [JsonConverter(typeof(AtviseDateConverter))]
        public DateTime start { get; set; }

        [JsonConverter(typeof(AtviseDateConverter))]
        public DateTime end { get; set; }
    }
}
