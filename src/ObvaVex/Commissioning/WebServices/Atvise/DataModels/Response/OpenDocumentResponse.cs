/*
 * Reply with a result enum written by name and a string value alongside it.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response {
  public class OpenDocumentResponse {
    [JsonConverter(typeof(StringEnumConverter))]
    public OpenDocumentResponseResult result { get; set; }

    public string value { get; set; }
  }
}
