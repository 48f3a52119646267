/*
 * Reply that reuses NavigateToResponseResult as its result, written by name through
 * StringEnumConverter.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response {
  public class OpenDisplayResponse {
    [JsonConverter(typeof(StringEnumConverter))]
    public NavigateToResponseResult result { get; set; }
  }
}
