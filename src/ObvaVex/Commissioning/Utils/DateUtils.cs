using System;
using System.Globalization;

namespace ObvaVex.Commissioning.Utils
{
    /// <summary>Utils used for formatting and anything regarind date/time</summary>
    public static class DateUtils
    {
        #region Properties

        /// <summary>Gets the format to use for full date/time</summary>
        public static string DateTimeFormat
        {
            get { return CultureInfo.DefaultThreadCurrentUICulture.DateTimeFormat.ShortDatePattern + " " + CultureInfo.DefaultThreadCurrentUICulture.DateTimeFormat.LongTimePattern; }
        }

        /// <summary>Gets the format to use for date only</summary>
        public static string DateFormat
        {
            get { return CultureInfo.DefaultThreadCurrentUICulture.DateTimeFormat.ShortDatePattern; }
        }

        /// <summary>Gets the format to use for time only</summary>
        public static string TimeFormat
        {
            get { return "HH:mm:ss"; }
        }

        /// <summary>Gets the format to use for short time only</summary>
        public static string ShortTimeFormat
        {
            get { return CultureInfo.DefaultThreadCurrentUICulture.DateTimeFormat.ShortTimePattern; }
        }

        /// <summary>Gets current culture info's two letter ISO language</summary>
        public static string ISOLanguage
        {
            get { return CultureInfo.DefaultThreadCurrentUICulture.TwoLetterISOLanguageName; }
        }

        #endregion

        #region Public Methods

        /// <summary>Receives a date string and adds a line break on the position of the first space</summary>
        /// <param name="date">Date to add line break</param>
        /// <returns>Date string with an added line break</returns>
        public static string LineBreak(string date)
        {
            string result = date;

            int index = date.IndexOf(" ");
            if (index != -1)
            {
                result = date.Substring(0, index) + Environment.NewLine + date.Substring(index + 1);
            }

            return result;
        }

        /// <summary>Formats a date</summary>
        /// <param name="format">The format to apply to the date</param>
        /// <param name="date">DateTime object to format</param>
        /// <param name="isStandard">True to use standard culture's format or false to use ISO</param>
        /// <returns>Returns a formatted date</returns>
        public static string FormatDate(string format, DateTime date, bool isStandard = true)
        {
            string result = String.Empty;

            if (isStandard)
            {
                result = date.ToString(format, CultureInfo.DefaultThreadCurrentUICulture);
            }
            else
            {
                result = date.ToString(format, CultureInfo.InvariantCulture);
            }

            return result;
        }

        #endregion
    }
}
