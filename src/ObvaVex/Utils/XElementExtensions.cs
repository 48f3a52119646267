using System.Xml.Linq;

namespace ObvaVex.Utils
{
    /// <summary>
    /// Extension methods of XML elements
    /// </summary>
    public static class XElementExtensions
    {
        /// <summary>
        /// Deserializes the element as <typeparamref name="T"/>
        /// </summary>
        public static T FromXml<T>(this XElement element)
        {
            return XmlUtils.FromXml<T>(element);
        }
    }
}
