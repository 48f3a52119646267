/*
 * Reply with a single result enum, serialized by name through StringEnumConverter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response {
  public class InvokeCommandResponse {
    [JsonConverter(typeof(StringEnumConverter))]
    public InvokeCommandResponseResult result { get; set; }
  }
}
