using System;
using System.Collections;
using System.Collections.Generic;

namespace ObvaVex.Utils
{
    /// <summary>
    /// Extension methods of objects
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// Converts the value to the given type
        /// </summary>
        /// <typeparam name="T">Type to convert to</typeparam>
        /// <param name="value">Value to convert</param>
        public static T ChangeType<T>(this object value)
        {
            return (T)Convert.ChangeType(value, typeof(T));
        }
    }

    /// <summary>
    /// Extension methods of enumerables
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Runs the action on each item of the enumerable
        /// </summary>
        /// <param name="items">Items</param>
        /// <param name="action">Action to run on each item</param>
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
                action(item);
        }
    }

    /// <summary>
    /// Extension methods of types
    /// </summary>
    public static class TypeExtensions
    {
        /// <summary>
        /// Gets whether the type is enumerable
        /// </summary>
        /// <param name="type">Type</param>
        /// <param name="includeString">Whether <see cref="string"/>, which enumerates its characters, counts as enumerable</param>
        public static bool IsEnumerable(this Type type, bool includeString)
        {
            if (type == typeof(string))
                return includeString;
            return typeof(IEnumerable).IsAssignableFrom(type);
        }
    }
}
