/*
 * Prints values as binary with the 2# prefix, padded with zeros to the bit width of the type. By
 * reporting base 2, it lets the inherited parses read that text back. System.Convert.ToString with
 * base 2 supplies the digits, but it has overloads only for byte, short, int and long, so the
 * other types reach it widened or cast.
 */
using System;
using ObvaVex.Targeting.Resources;

namespace ObvaVex.Targeting
{
    /// <summary>
    /// Formats and Parses binary values.
    /// </summary>
    public sealed class DataTypeFormatterBinary : DataTypeFormatterInteger
    {
        /// <summary>
        /// Cache behind Instance, filled on the first access; the private constructor leaves
        /// Instance as the only way to get an object.
        /// </summary>
        static DataTypeFormatterBinary instance;

        /// <summary>
        /// Gets a shared instance of the <see cref="DataTypeFormatterBinary"/> class.
        /// </summary>
        public static DataTypeFormatterBinary Instance =>
            instance ?? (instance = new DataTypeFormatterBinary());

        /// <summary>
        /// Gets the description of the format.
        /// </summary>
        public override string Description => TargetingStrings.Binary;

        /// <summary>
        /// Gets the value base.
        /// </summary>
        public override int ValueBase => 2;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataTypeFormatterBinary"/> class.
        /// </summary>
        DataTypeFormatterBinary() { }
        
        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value. 
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(bool value)
        {
            // A boolean prints as 2#1 or 2#0.
            return value ? "2#1" : "2#0";
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(sbyte value)
        {
            return string.Format("2#{0}", Convert.ToString(unchecked((byte)value), 2).PadLeft(8, '0'));
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(byte value)
        {
            // Convert gives the minimal digits, so PadLeft fills to 8 and 5 becomes 2#00000101.
            return string.Format("2#{0}", Convert.ToString(value, 2).PadLeft(8, '0'));
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(short value)
        {
            // A negative short comes back as its 16-bit two's complement, for example -1 as
            // sixteen ones, so padding only adds zeros to non-negative values.
            return string.Format("2#{0}", Convert.ToString(value, 2).PadLeft(16, '0'));
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(ushort value)
        {
            // A ushort widens implicitly to the int overload and stays non-negative, so it yields
            // at most 16 digits before padding, and 255 gives 2#0000000011111111.
            return string.Format("2#{0}", Convert.ToString(value, 2).PadLeft(16, '0'));
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(int value)
        {
            return string.Format("2#{0}", Convert.ToString(value, 2).PadLeft(32, '0'));
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(uint value)
        {
            // A uint widens to the long overload, which gives at most 32 digits that PadLeft fills
            // to 32.
            return string.Format("2#{0}", Convert.ToString(value, 2).PadLeft(32, '0'));
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(long value)
        {
            return string.Format("2#{0}", Convert.ToString(value, 2).PadLeft(64, '0'));
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(ulong value)
        {
            // A ulong has no implicit conversion to long, so it is cast. In the default unchecked
            // context the cast keeps the 64-bit pattern, and the largest value prints as 64 ones,
            // which Convert.ToUInt64 reads back in base 2.
            return string.Format("2#{0}", Convert.ToString((long)value, 2).PadLeft(64, '0'));
        }
    }
}
