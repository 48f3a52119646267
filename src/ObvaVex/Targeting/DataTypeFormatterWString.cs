/*
 * Formats WSTRING values by wrapping them in double quotes. One lazily created instance is shared.
 */
namespace ObvaVex.Targeting
{
	/// <summary>
	/// A data type formatter for WSTRING values.
	/// </summary>
	public sealed class DataTypeFormatterWString : DataTypeFormatter
	{
		/// <summary>
		/// The singleton instance.
		/// </summary>
		private static DataTypeFormatterWString instance;

		/// <summary>
		/// Gets the singleton instance.
		/// </summary>
		public static DataTypeFormatterWString Instance
		{
			get { return instance ?? (instance = new DataTypeFormatterWString()); }
		}

		/// <summary>
		/// Gets the description of the type.
		/// </summary>
		public override string Description
		{
			get { return Resources.TargetingStrings.WString; }
		}

		/// <summary>
		/// Initializes a new instance of a <see cref="DataTypeFormatterWString"/> class.
		/// </summary>
		private DataTypeFormatterWString()
		{ }

		/// <inheritdoc/>
		public override string ToString(string value)
		{
			// The text is inserted unchanged. A null value concatenates as empty, giving "" with
			// nothing between the quotes.
			return "\"" + value + "\"";
		}
	}
}
