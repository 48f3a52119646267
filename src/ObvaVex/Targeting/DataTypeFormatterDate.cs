/*
 * Formats and parses DATE values with the year-month-day pattern from DateAndTime, sharing one
 * lazily created instance. Parsing goes through DateAndTime.TryParse, so input must match that
 * pattern exactly under the invariant culture. On failure the result is MinValue and an error
 * message is returned.
 */
using System;

namespace ObvaVex.Targeting
{
	/// <summary>
	/// A data type formatter for DATE values.
	/// </summary>
	public sealed class DataTypeFormatterDate : DataTypeFormatter
	{
		/// <summary>
		/// The singleton instance.
		/// </summary>
		private static DataTypeFormatterDate instance;

		/// <summary>
		/// Gets the singleton instance.
		/// </summary>
		public static DataTypeFormatterDate Instance
		{
			get { return instance ?? (instance = new DataTypeFormatterDate()); }
		}

		/// <summary>
		/// Gets the description of the type.
		/// </summary>
		public override string Description
		{
			get { return Resources.TargetingStrings.Date; }
		}

		/// <summary>
		/// Initializes a new instance of a <see cref="DataTypeFormatterDate"/> class.
		/// </summary>
		private DataTypeFormatterDate()
		{ }

		/// <inheritdoc/>
		public override string ToString(DateTime value)
		{
			// Any time-of-day part of the value is dropped, because the pattern contains only
			// year, month and day.
			return value.ToString(DateAndTime.DateFormat);
		}

		/// <summary>
		/// Try to parse the given text into the given object value token.
		/// </summary>
		/// <param name="text">The text to parse.</param>
		/// <param name="result">The result of the parsed operation.</param>
		/// <returns>An error message; otherwise null.</returns>
		public override string TryParse(string text, out DateTime result)
		{
			// Try to parse the date
			if (DateAndTime.TryParse(text, DateAndTime.DateFormat, out result))
				return null;
			// If failed, set the minimum value and return an error
			else
			{
				// DateAndTime.TryParse has already set MinValue on failure; assigning it again
				// keeps the out value defined here on this path.
				result = DateAndTime.MinValue;
				return string.Format(Resources.TargetingStrings.InputNotRecognized, Resources.TargetingStrings.Date);
			}
		}
	}
}
