/*
 * Formats and parses DATE_AND_TIME values with the combined date and 24-hour time pattern from
 * DateAndTime, sharing one lazily created instance. Parsing requires an exact match under the
 * invariant culture. A failure returns a message and leaves the result at MinValue.
 */
using System;

namespace ObvaVex.Targeting
{
	/// <summary>
	/// A data type formatter for DATE_AND_TIME values.
	/// </summary>
	public sealed class DataTypeFormatterDateAndTime : DataTypeFormatter
	{
		/// <summary>
		/// The singleton instance.
		/// </summary>
		private static DataTypeFormatterDateAndTime instance;

		/// <summary>
		/// Gets the singleton instance.
		/// </summary>
		public static DataTypeFormatterDateAndTime Instance
		{
			get { return instance ?? (instance = new DataTypeFormatterDateAndTime()); }
		}

		/// <summary>
		/// Gets the description of the type.
		/// </summary>
		public override string Description
		{
			get { return Resources.TargetingStrings.DateAndTime; }
		}

		/// <summary>
		/// Initializes a new instance of a <see cref="DataTypeFormatterDateAndTime"/> class.
		/// </summary>
		private DataTypeFormatterDateAndTime()
		{ }

		/// <inheritdoc/>
		public override string ToString(DateTime value)
		{
			// The date and time are joined by a hyphen and no fractional seconds are written, so
			// milliseconds are lost when a value is formatted and then parsed back.
			return value.ToString(DateAndTime.DateAndTimeFormat);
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
			if (DateAndTime.TryParse(text, DateAndTime.DateAndTimeFormat, out result))
				return null;
			// If failed, set the minimum value and return an error
			else
			{
				// DateAndTime.TryParse already yields MinValue on failure; the explicit assignment
				// keeps this branch self-contained.
				result = DateAndTime.MinValue;
				return string.Format(Resources.TargetingStrings.InputNotRecognized, Resources.TargetingStrings.DateAndTime);
			}
		}
	}
}
