/*
 * Formats STRING values by wrapping them in single quotes. One lazily created instance is shared.
 */
namespace ObvaVex.Targeting
{
	/// <summary>
	/// A data type formatter for STRING values.
	/// </summary>
	public sealed class DataTypeFormatterString : DataTypeFormatter
	{
		/// <summary>
		/// The singleton instance.
		/// </summary>
		private static DataTypeFormatterString instance;

		/// <summary>
		/// Gets the singleton instance.
		/// </summary>
		public static DataTypeFormatterString Instance
		{
			get { return instance ?? (instance = new DataTypeFormatterString()); }
		}

		/// <summary>
		/// Gets the description of the type.
		/// </summary>
		public override string Description
		{
			get { return Resources.TargetingStrings.String; }
		}

		/// <summary>
		/// Initializes a new instance of a <see cref="DataTypeFormatterString"/> class.
		/// </summary>
		private DataTypeFormatterString()
		{ }

		/// <inheritdoc/>
		public override string ToString(string value)
		{
			// The text is inserted unchanged, with no escaping of quotes inside it. A null value
			// concatenates as empty, giving two quotes with nothing between them.
			return "'" + value + "'";
		}
	}
}
