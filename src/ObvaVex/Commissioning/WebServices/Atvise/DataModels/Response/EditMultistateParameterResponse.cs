/*
 * JSON reply to a multistate parameter edit; StringEnumConverter writes the result enum as its
 * member name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response
{
    public class EditMultistateParameterResponse
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public EditMultistateParameterResponseResult result { get; set; }
    }
}
