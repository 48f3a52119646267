using System;

namespace ObvaVex.Utils
{
    /// <summary>
    /// Array extensions
    /// </summary>
    public static class ArrayExtensions
    {
        /// <summary>
        /// Gets the index of the first item equal to <paramref name="value"/>
        /// </summary>
        /// <returns>The index; otherwise, -1</returns>
        public static int IndexOf<T>(this T[] array, T value)
        {
            return Array.IndexOf(array, value);
        }
    }
}
