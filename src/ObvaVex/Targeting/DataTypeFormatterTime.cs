/*
 * Formats and parses TIME duration values through the Duration type, sharing one lazily created
 * instance. The text form uses descending unit suffixes such as 1h30m.
 */
namespace ObvaVex.Targeting
{
	/// <summary>
	/// A data type formatter for TIME values.
	/// </summary>
	public sealed class DataTypeFormatterTime : DataTypeFormatter
	{
		/// <summary>
		/// The singleton instance.
		/// </summary>
		private static DataTypeFormatterTime instance;

		/// <summary>
		/// Gets the singleton instance.
		/// </summary>
		public static DataTypeFormatterTime Instance
		{
			get { return instance ?? (instance = new DataTypeFormatterTime()); }
		}

		/// <summary>
		/// Gets the description of the type.
		/// </summary>
		public override string Description
		{
			get { return Resources.TargetingStrings.TimeDuration; }
		}

		/// <summary>
		/// Initializes a new instance of a <see cref="DataTypeFormatterTime"/> class.
		/// </summary>
		private DataTypeFormatterTime()
		{ }

		/// <inheritdoc/>
		public override string ToString(Duration value)
		{
			// Uses the suffix form built by Duration.MillisecondsToString; for example 90000 ms
			// gives 1m30s and zero gives 0ms.
			return value.ToString();
		}

		/// <summary>
		/// Try to parse the given text into the given object value token.
		/// </summary>
		/// <param name="text">The text to parse.</param>
		/// <param name="result">The result of the parsed operation.</param>
		/// <returns>An error message; otherwise null.</returns>
		public override string TryParse(string text, out Duration result)
		{
			// On failure Duration.TryParse leaves the result at zero, and a message naming the
			// TIME type is returned instead of null.
			if (!Duration.TryParse(text, out result))
				return string.Format(Resources.TargetingStrings.InputNotRecognized, Resources.TargetingStrings.Time);

			return null;
		}
	}
}
