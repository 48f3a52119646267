/*
 * Single read entry in which AtviseValueConverter turns a JSON 0 or 1 value into a bool and
 * AtviseDateConverter maps timestamp to a millisecond count. The other fields serialize plainly.
 */
using ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Converters;
using Newtonsoft.Json;
using System;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response {
  public class ReadResult {
    [JsonConverter(typeof(AtviseValueConverter))]
    public object value { get; set; }

    [JsonConverter(typeof(AtviseDateConverter))]
    public DateTime timestamp { get; set; }

    public ReadStatus status { get; set; }
    public string description { get; set; }
    public string username { get; set; }
    public int error { get; set; }
    public string errorstring { get; set; }
  }
}
