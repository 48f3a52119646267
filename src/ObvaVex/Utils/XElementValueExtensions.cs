using System;
using System.Globalization;
using System.Xml.Linq;

namespace ObvaVex.Utils
{
    /// <summary>
    /// Extension methods reading the values of XML child elements
    /// </summary>
    public static class XElementValueExtensions
    {
        /// <summary>
        /// Gets the value of the child element with the given name as <typeparamref name="T"/>;
        /// enums are read by name, other types with the invariant culture.
        /// </summary>
        /// <param name="element">The parent element.</param>
        /// <param name="name">The name of the child element.</param>
        /// <param name="defaultValue">The value returned when there is no such child element.</param>
        public static T ElementValue<T>(this XElement element, string name, T defaultValue)
        {
            var child = element.Element(name);
            if (child == null)
                return defaultValue;

            if (typeof(T).IsEnum)
                return (T)Enum.Parse(typeof(T), child.Value, true);

            return (T)Convert.ChangeType(child.Value, typeof(T), CultureInfo.InvariantCulture);
        }
    }
}
