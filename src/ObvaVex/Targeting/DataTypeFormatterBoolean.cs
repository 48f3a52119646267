/*
 * Formats boolean values as the upper-case keywords TRUE and FALSE, building on the integer
 * formatter and sharing one lazily created instance.
 */
namespace ObvaVex.Targeting
{
	/// <summary>
	/// A data type formatter for boolean values.
	/// </summary>
	public sealed class DataTypeFormatterBoolean : DataTypeFormatterInteger
	{
		/// <summary>
		/// The singleton instance.
		/// </summary>
		private static DataTypeFormatterBoolean instance;

		/// <summary>
		/// Gets the singleton instance.
		/// </summary>
		public static DataTypeFormatterBoolean Instance
		{
			// The instance is created on first access and reused afterwards, because the
			// constructor is private.
			get { return instance ?? (instance = new DataTypeFormatterBoolean()); }
		}

		/// <summary>
		/// Gets the description of the type.
		/// </summary>
		public override string Description
		{
			get { return Resources.TargetingStrings.Boolean; }
		}

		/// <summary>
		/// Gets the base of integer numbers.
		/// </summary>
		public override int ValueBase
		{
			get { return 10; }
		}

		/// <summary>
		/// Initializes a new instance of a <see cref="DataTypeFormatterBoolean"/> class.
		/// </summary>
		private DataTypeFormatterBoolean()
		{ }

		/// <inheritdoc/>
		public override string ToString(bool value)
		{
			// Only the keywords are produced, never 1 or 0, even though ValueBase reports base 10.
			if (!value)
				return "FALSE";
			else
				return "TRUE";
		}
	}
}
