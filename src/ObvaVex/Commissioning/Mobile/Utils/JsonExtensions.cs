/*
 * Serializes any object, anonymous ones included, to compact JSON text for request bodies.
 */
using Newtonsoft.Json;

namespace ObvaVex.Commissioning.Mobile.Utils
{
    public static class JsonExtensions
    {
        /// <summary>
        /// The object as compact JSON, with its property names as written.
        /// </summary>
        public static string ToJson<T>( this T instance )
        {
            return JsonConvert.SerializeObject( instance );
        }
    }
}
