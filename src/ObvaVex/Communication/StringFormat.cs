using System.Linq;
using System.Text.RegularExpressions;

namespace ObvaVex.Communication
{
    /// <summary>
    /// Composite format string utils
    /// </summary>
    public static class StringFormat
    {
        private static readonly Regex Placeholder = new Regex(@"(?<!\{)\{(\d+)[^}]*\}");

        /// <summary>
        /// Gets the number of arguments the format needs: the highest placeholder index plus one
        /// </summary>
        public static int GetMinimumArgCount(string format)
        {
            if (string.IsNullOrEmpty(format))
                return 0;
            var indexes = Placeholder.Matches(format).Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)).ToList();
            return indexes.Count == 0 ? 0 : indexes.Max() + 1;
        }
    }
}
