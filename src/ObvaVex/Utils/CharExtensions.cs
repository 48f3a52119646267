using System;

namespace ObvaVex.Utils
{
    /// <summary>
    /// Extension methods of characters
    /// </summary>
    public static class CharExtensions
    {
        /// <summary>
        /// Gets whether the character is a hexadecimal digit (0-9, a-f, A-F)
        /// </summary>
        public static bool IsHexadecimal(this char c)
        {
            return Uri.IsHexDigit(c);
        }
    }
}
