using System;
using System.Collections.Generic;

namespace ObvaVex.Utils
{
    /// <summary>
    /// List extensions
    /// </summary>
    public static class ListExtensions
    {
        /// <summary>
        /// Gets the index of the first item that matches the predicate
        /// </summary>
        /// <returns>The index; otherwise, -1</returns>
        public static int IndexOf<T>(this IList<T> list, Func<T, bool> predicate)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (predicate(list[i]))
                    return i;
            }
            return -1;
        }
    }
}
