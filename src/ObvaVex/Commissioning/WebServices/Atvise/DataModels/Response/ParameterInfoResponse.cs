/*
 * Reply with a result enum written by name plus a string value.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response {
  public class ParameterInfoResponse {
    [JsonConverter(typeof(StringEnumConverter))]
    public ParameterInfoResponseResult result { get; set; }

    public string value { get; set; }
  }
}
