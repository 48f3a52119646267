/*
 * Prints values as hexadecimal with the 16# prefix and a fixed count of two digits per byte of the
 * type. By reporting base 16, it lets the inherited parses read the same text back once
 * TryConvertBaseHex strips the prefix. One shared instance is built lazily through Instance.
 */
using ObvaVex.Targeting.Resources;

namespace ObvaVex.Targeting
{
    /// <summary>
    /// Formats and Parses hexadecimal values
    /// </summary>
    public sealed class DataTypeFormatterHexadecimal : DataTypeFormatterInteger
    {
        /// <summary>
        /// Cache behind Instance, filled on the first access; the private constructor leaves
        /// Instance as the only way to get an object.
        /// </summary>
        static DataTypeFormatterHexadecimal instance;

        /// <summary>
        /// Gets a shared instance of the <see cref="DataTypeFormatterHexadecimal"/> class.
        /// </summary>
        public static DataTypeFormatterHexadecimal Instance =>
            instance ?? (instance = new DataTypeFormatterHexadecimal());

        /// <summary>
        /// Gets the description of the format.
        /// </summary>
        public override string Description => TargetingStrings.Hexadecimal;

        /// <summary>
        /// Gets the value base.
        /// </summary>
        public override int ValueBase => 16;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataTypeFormatterHexadecimal"/> class.
        /// </summary>
        DataTypeFormatterHexadecimal() { }
       
        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(bool value)
        {
            // A boolean prints as 16#1 or 16#0, the same digits the inherited boolean parse
            // accepts as numbers.
            return value ? "16#1" : "16#0";
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(sbyte value)
        {
            // X2 prints negative values as two's complement at the type's width: -1 gives 16#FF
            // and -128 gives 16#80, which Convert.ToSByte reads back to the same values in base
            // 16.
            return string.Format("16#{0:X2}", value);
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(byte value)
        {
            return string.Format("16#{0:X2}", value);
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(short value)
        {
            // X4 pads to four digits, so 255 prints as 16#00FF and -1 as 16#FFFF.
            return string.Format("16#{0:X4}", value);
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(ushort value)
        {
            return string.Format("16#{0:X4}", value);
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(int value)
        {
            // Eight digits for 32-bit values, so -1 gives 16#FFFFFFFF and 255 gives 16#000000FF.
            return string.Format("16#{0:X8}", value);
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(uint value)
        {
            return string.Format("16#{0:X8}", value);
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(long value)
        {
            // Sixteen digits for 64-bit values, two per byte as in the narrower overloads.
            return string.Format("16#{0:X16}", value);
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(ulong value)
        {
            return string.Format("16#{0:X16}", value);
        }      
    }
}
