/*
 * Holds the text patterns for DATE, DATE_AND_TIME and TIME_OF_DAY, and a base instant, MinValue,
 * that the formatters use as both failure value and epoch. Exact, culture-invariant parsing lives
 * here; the formatters call it with their own pattern. Seconds can be converted to and from that
 * base, and small extension helpers add a Duration and pick the earlier or later of two instants.
 */
using System;
using System.Globalization;

namespace ObvaVex.Targeting
{
	/// <summary>
	/// Provides utils methods to work with real times.
	/// </summary>
	public static class DateAndTime
	{
		/// <summary>
		/// The format used by a DATE type.
		/// </summary>
		public const string DateFormat = "yyyy-MM-dd";
		/// <summary>
		/// The format used by a DATE_AND_TIME type.
		/// </summary>
		public const string DateAndTimeFormat = "yyyy-MM-dd-HH:mm:ss";
		/// <summary>
		/// The format used by a TIME_OF_DAY type.
		/// </summary>
		public const string TimeOfDayFormat = "HH:mm:ss";

		#region Fields

		/// <summary>
		/// The minimum value of a <see cref="DateTime"/>, 1970-01-01 00:00:00.
		/// </summary>
		public static readonly DateTime MinValue = new DateTime(1970, 1, 1, 0, 0, 0);

		/// <summary>
		/// The number of minutes of one hour.
		/// </summary>
		private const int MinutesPerHour = 60;
		/// <summary>
		/// The number of hours of one day.
		/// </summary>
		private const int HoursPerDay = 24;
		/// <summary>
		/// The number of seconds of one minute.
		/// </summary>
		private const int SecondsPerMin = 60;
		/// <summary>
		/// The number of seconds of one hour.
		/// </summary>
		private const int SecondsPerHours = 3600;
		/// <summary>
		/// The number of seconds of one day.
		/// </summary>
		private const int SecondsPerDay = 86400;

		#endregion

		#region Public Methods

		/// <summary>
		/// Adds a time duration to a date and time.
		/// </summary>
		/// <param name="dateTime">The date and time.</param>
		/// <param name="duration">The duration to add.</param>
		/// <returns>A new date and time, that is the result of adding the duration to the date and time.</returns>
		public static DateTime Add(this DateTime dateTime, Duration duration)
		{
			// The implicit conversion turns the Duration into its millisecond count; for example a
			// 1500 ms duration adds one and a half seconds.
			return dateTime.AddMilliseconds((long)duration);
		}

		/// <summary>
		/// Find the minimum between two date and times values.
		/// </summary>
		/// <param name="dateTime1">The first date and time.</param>
		/// <param name="dateTime2">The second date and time.</param>
		/// <returns>The minimum value between the two values.</returns>
		public static DateTime Min(this DateTime dateTime1, DateTime dateTime2)
		{
			// When both values are equal, the second is returned, which is the same instant.
			return (dateTime1 < dateTime2) ? dateTime1 : dateTime2;
		}

		/// <summary>
		/// Find the maximum between two date and times values.
		/// </summary>
		/// <param name="dateTime1">The first date and time.</param>
		/// <param name="dateTime2">The second date and time.</param>
		/// <returns>The maximum value between the two values.</returns>
		public static DateTime Max(this DateTime dateTime1, DateTime dateTime2)
		{
			return (dateTime1 > dateTime2) ? dateTime1 : dateTime2;
		}

		/// <summary>
		/// Parse a date and time value from a given string and given format.
		/// </summary>
		/// <param name="text">The text to parse.</param>
		/// <param name="format">The format of the date and time.</param>
		/// <returns>The date and time of the given text.</returns>
		public static DateTime Parse(string text, string format)
		{
			DateTime dateTime;
			// The boolean result is ignored, so text that does not parse yields MinValue rather
			// than throwing.
			DateAndTime.TryParse(text, format, out dateTime);
			return dateTime;
		}

		/// <summary>
		/// Parses a date and time from an amount of seconds.
		/// </summary>
		/// <param name="value">The seconds value.</param>
		/// <returns>The date and time of the given amount of seconds, without miliseconds precision.</returns>
		public static DateTime Parse(ulong value)
		{
			// Counts seconds from MinValue; for example 86400 gives the instant one day after
			// MinValue.
			return MinValue.AddSeconds(value);
		}

		/// <summary>
		/// Converts a date and time into an amount of seconds.
		/// </summary>
		/// <param name="dateTime">The date and time.</param>
		/// <returns>The amount of seconds.</returns>
		public static ulong ToSeconds(DateTime dateTime)
		{
			// The cast truncates fractional seconds, so 90.9 seconds after MinValue gives 90.
			return (ulong)(dateTime - MinValue).TotalSeconds;
		}

		/// <summary>
		/// Try parse a date and time value from a given string and given format.
		/// </summary>
		/// <param name="text">The text to parse.</param>
		/// <param name="format">The format of the date and time.</param>
		/// <param name="dateTime">The resulting date and time.</param>
		/// <returns>
		/// The date and time of the given text, without miliseconds precision.
		/// <para></para>
		/// True if the input text has been successfuly parsed; otherwise, false, with a minimum date and time.
		/// </returns>
		public static bool TryParse(string text, string format, out DateTime dateTime)
		{
			// An exact match under the invariant culture means the separators and the two-digit
			// fields of the pattern must appear as given, independent of the machine's regional
			// settings.
			if (DateTime.TryParseExact(text, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime))
				return true;

			// Resetting to MinValue gives every failed parse the same known value instead of
			// DateTime's default.
			dateTime = MinValue;
			return false;
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Determines if a given year is a leap year.
		/// </summary>
		/// <param name="year">The year.</param>
		/// <returns>True if the given year is a leap year; otherwise, false.</returns>
		private static bool LeapYear(int year)
		{
			// Applies the Gregorian rule: divisible by 4, except centuries, which must be
			// divisible by 400. So 4 and 400 are leap years, and 100 is not.
			return ((year % 4 == 0) && ((year % 100 > 0) || (year % 400 == 0)));
		}

		#endregion
	}
}
