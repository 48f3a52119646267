using Newtonsoft.Json;
using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace ObvaVex.Utils
{
    /// <summary>
    /// JSON
    /// </summary>
    public static class JsonUtils
    {
        /// <summary>
        /// Serializes an object to string
        /// </summary>
        /// <param name="value">Object value</param>
        /// <returns></returns>
        public static string SerializeObject(object value)
        {
            return JsonConvert.SerializeObject(value, Formatting.Indented);
        }

        /// <summary>
        /// Serializes the object to file
        /// </summary>
        /// <param name="value">Object value</param>
        /// <param name="path">FileName of the file</param>
        public static void SerializeObject(object value, string path)
        {
            File.WriteAllText(path, SerializeObject(value));
        }

        /// <summary>
        /// Serializes the JSON as text. 
        /// </summary>
        /// <param name="instance">Object instance</param>
        public static string ToJson<T>(T instance)
        {
            using (StringWriter stringWriter = new StringWriter())
            {
                // serialize the JSON to a string
                Serialize(instance, stringWriter);
                return stringWriter.ToString();
            }
        }

        /// <summary>
        /// Serializes the JSON as file. 
        /// </summary>
        /// <param name="instance">Object instance</param>
        public static void ToJson<T>(T instance, string filePath)
        {
            File.WriteAllText(filePath, ToJson(instance), Encoding.UTF8);
        }

        /// <summary>
        /// Serializes the JSON as file. 
        /// </summary>
        /// <param name="instance">Object instance</param>
        public static void ToJson<T>(T instance, Stream stream)
        {
            using (StreamWriter stringWriter = new StreamWriter(stream, new UTF8Encoding(false), 1024, true))
            {
                // serialize the JSON to the stream
                Serialize(instance, stringWriter);
            }
        }

        /// <summary>
        /// Serializes the JSON to a text writer
        /// </summary>
        /// <param name="entity">Object to serialize</param>
        /// <param name="textWriter">Text writer</param>
        private static void Serialize(object entity, TextWriter textWriter)
        {
            JsonSerializer serializer = new JsonSerializer
            {
                Culture = CultureInfo.DefaultThreadCurrentUICulture ?? CultureInfo.CurrentUICulture,
                Formatting = Formatting.None,
                NullValueHandling = NullValueHandling.Ignore,
                TypeNameHandling = TypeNameHandling.Auto,
                DateFormatString = (CultureInfo.DefaultThreadCurrentUICulture ?? CultureInfo.CurrentUICulture).DateTimeFormat.FullDateTimePattern
            };
            serializer.Converters.Add(new Newtonsoft.Json.Converters.JavaScriptDateTimeConverter());

            using (var writer = new JsonTextWriter(textWriter))
            {
                serializer.Serialize(writer, entity);
            }
        }
    }
}
