using System.Globalization;

namespace ObvaVex.Commissioning.Extensions
{
    /// <summary>Specifies helper methods for getting culture specific system parameters</summary>
    public static class CultureInfoExtensions
    {
        /// <summary>Determines if the specified culture supports 24hrs</summary>
        /// <returns>True if the culture supports 24hrs, otherwise false.</returns>
        /// <param name="cultureInfo">CultureInfo object to use for the comparison.</param>
        public static bool Is24Hrs(this CultureInfo cultureInfo)
            => cultureInfo.DateTimeFormat.ShortTimePattern.Contains("H");
    }
}
