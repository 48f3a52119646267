/*
 * Maps DateTime values to and from a JSON integer that counts milliseconds since
 * DateAndTime.MinValue. CanConvert accepts only DateTime, and ReadJson and WriteJson undo each
 * other down to whole milliseconds.
 */
using System;
using ObvaVex.Targeting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ObvaVex.Commissioning.WebServices.Atvise.DataAccessLayer.Converters {
  public class AtviseDateConverter : JsonConverter {
    public override bool CanConvert(Type objectType) { return objectType == typeof(DateTime); }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
      long milliseconds = Convert.ToInt64(reader.Value);
      return DateAndTime.MinValue.AddMilliseconds(milliseconds);
    }

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
      // The cast truncates toward zero, so a gap of 1500.9 ms is written as 1500.
      var milliseconds = (long)(((DateTime)value).Subtract(DateAndTime.MinValue).TotalMilliseconds);
      JToken.FromObject(milliseconds).WriteTo(writer);
    }
  }
}
