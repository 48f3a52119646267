/*
 * Formats and parses TIME_OF_DAY values with the 24-hour hour-minute-second pattern, sharing one
 * lazily created instance. A parsed time is moved onto the date of DateAndTime.MinValue so that
 * only its time of day carries meaning. Failures return a message and MinValue.
 */
using System;

namespace ObvaVex.Targeting
{
	/// <summary>
	/// A data type formatter for TIME_OF_DAY values.
	/// </summary>
	public sealed class DataTypeFormatterTimeOfDay : DataTypeFormatter
	{
		/// <summary>
		/// The singleton instance.
		/// </summary>
		private static DataTypeFormatterTimeOfDay instance;

		/// <summary>
		/// Gets the singleton instance.
		/// </summary>
		public static DataTypeFormatterTimeOfDay Instance
		{
			get { return instance ?? (instance = new DataTypeFormatterTimeOfDay()); }
		}

		/// <summary>
		/// Gets the description of the type.
		/// </summary>
		public override string Description
		{
			get { return Resources.TargetingStrings.TimeOfDay; }
		}

		/// <summary>
		/// Initializes a new instance of a <see cref="DataTypeFormatterTimeOfDay"/> class.
		/// </summary>
		private DataTypeFormatterTimeOfDay()
		{ }

		/// <inheritdoc/>
		public override string ToString(DateTime value)
		{
			return value.ToString(DateAndTime.TimeOfDayFormat);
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
			if (DateAndTime.TryParse(text, DateAndTime.TimeOfDayFormat, out result))
			{
				// When the format has no date fields, the exact parse fills in the current date.
				// Rebasing onto MinValue makes equal times compare equal; for example "13:45:30"
				// becomes MinValue plus 13h45m30s.
				result = DateAndTime.MinValue.AddTicks(result.TimeOfDay.Ticks);
				return null;
			}
			// If failed, set the minimum value and return an error
			else
			{
				// The failure path returns the same MinValue that a parsed midnight would give, so
				// only the message tells the two cases apart.
				result = DateAndTime.MinValue;
				return string.Format(Resources.TargetingStrings.InputNotRecognized, Resources.TargetingStrings.TimeOfDay);
			}
		}
	}
}
