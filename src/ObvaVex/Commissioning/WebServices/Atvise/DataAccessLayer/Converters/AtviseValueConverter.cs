/*
 * Reads JSON values, turning a primitive whose text is "0" or "1" into false or true, and writes
 * any value back through JToken.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Converters {
  public class AtviseValueConverter : JsonConverter {
    public override bool CanConvert(Type objectType) { return true; }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
      // A null Value means either JSON null, which returns null, or a container, which JToken.Load
      // reads whole so the reader moves past it.
      if (reader.Value == null) { return reader.TokenType == JsonToken.Null ? null : JToken.Load(reader); }
      return ConvertAtviseBoolValue(reader.Value);
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
      JToken.FromObject(value).WriteTo(writer);
    }

    /// <summary>
    /// Numbers and strings are matched by their text alike: 0 and "0" both give false, while 2 or
    /// "yes" come back unchanged.
    /// </summary>
    public static object ConvertAtviseBoolValue(object data) {
      //Manage the Logical Value in a different way
      if (data.ToString() == "0") { return false; }
      if (data.ToString() == "1") { return true; }
      return data;
    }
  }
}
