using System;
using System.Collections.Generic;
using System.Linq;

namespace ObvaVex.Utils
{
    /// <summary>
    /// Enum utils
    /// </summary>
    public static class EnumUtils
    {
        /// <summary>
        /// Gets the values of the enum <typeparamref name="T"/>
        /// </summary>
        public static IEnumerable<T> GetValues<T>()
            where T : struct, Enum
        {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }
    }
}
