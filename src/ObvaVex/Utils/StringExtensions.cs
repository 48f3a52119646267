using System.Text.RegularExpressions;

namespace ObvaVex.Utils
{
    /// <summary>
    /// Extension methods of strings
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Gets if the string is null or empty
        /// </summary>
        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Gets the first number written in the string, e.g. 3 for "COM3"
        /// </summary>
        /// <returns>The number, or -1 when the string holds none</returns>
        public static int ExtractNumber(this string value)
        {
            var match = Regex.Match(value ?? string.Empty, "[0-9]+");
            return match.Success && int.TryParse(match.Value, out int number) ? number : -1;
        }
    }
}
