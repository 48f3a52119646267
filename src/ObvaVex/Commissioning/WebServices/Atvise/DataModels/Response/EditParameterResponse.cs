/*
 * JSON reply to a parameter edit; StringEnumConverter writes the result enum as its member name,
 * not number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response
{
    public class EditParameterResponse
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public EditParameterResponseResult result { get; set; }
    }
}
