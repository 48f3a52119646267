/*
 * Shows values as plain decimal numbers and, by reporting base 10, makes the inherited
 * DataTypeFormatterInteger parses read decimal text, so numbers and booleans round-trip. One
 * shared instance is built lazily through Instance.
 */
using ObvaVex.Targeting.Resources;

namespace ObvaVex.Targeting
{
    /// <summary>
    /// Formats and Parses decimal values
    /// </summary>
    public sealed class DataTypeFormatterDecimal : DataTypeFormatterInteger
    {
        /// <summary>
        /// Cache behind Instance, filled on the first access and reused afterwards. The private
        /// constructor leaves Instance as the only way to get an object.
        /// </summary>
        static DataTypeFormatterDecimal instance;

        /// <summary>
        /// Gets a shared instance of the <see cref="DataTypeFormatterDecimal"/> class.
        /// </summary>
        public static DataTypeFormatterDecimal Instance =>
            instance ?? (instance = new DataTypeFormatterDecimal());

        /// <summary>
        /// Gets the description of the format.
        /// </summary>
        public override string Description => TargetingStrings.Decimal;

        /// <summary>
        /// Gets the value base.
        /// </summary>
        public override int ValueBase => 10;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataTypeFormatterDecimal"/> class.
        /// </summary>
        DataTypeFormatterDecimal() { }
        
        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(bool value)
        {
            // Prints 1 or 0, the two numbers the inherited TryParse(bool) turns back into true and
            // false.
            return value ? "1" : "0";
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(sbyte value)
        {
            // Uses the type's default ToString, so -5 prints as -5 with no padding or prefix, and
            // Convert reads it back in base 10.
            return value.ToString();
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(byte value)
        {
            return value.ToString();
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(short value)
        {
            return value.ToString();
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(ushort value)
        {
            return value.ToString();
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(int value)
        {
            return value.ToString();
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(uint value)
        {
            return value.ToString();
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(long value)
        {
            return value.ToString();
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(ulong value)
        {
            // The full unsigned range prints in decimal, for example 18446744073709551615 for the
            // largest value, which Convert.ToUInt64 reads back in base 10.
            return value.ToString();
        }
    }
}
