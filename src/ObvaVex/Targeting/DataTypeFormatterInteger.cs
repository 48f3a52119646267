/*
 * Supplies the decimal, hexadecimal, binary and dump formatters with their shared parsing logic,
 * driven by the ValueBase each subclass reports. Every integer TryParse strips a matching base#
 * prefix with TryConvertBaseHex, then hands the rest to the System.Convert overload for the target
 * width in that base and turns any exception into a message. Booleans, dates and durations are
 * layered on top. The boolean parse accepts words or 0 and 1. The date and duration parses reuse
 * the UInt64 and Int64 parses, and their ToString counterparts reuse the numeric ToString
 * overloads of the concrete subclass.
 */
using System;
using System.Text.RegularExpressions;
using ObvaVex.Targeting.Resources;

namespace ObvaVex.Targeting
{
    /// <summary>
    /// Defines a base class for formatting and parsing integer values.
    /// </summary>
    public abstract class DataTypeFormatterInteger : DataTypeFormatter
    {
        /// <summary>
        /// Gets the value base.
        /// </summary>
        public virtual int ValueBase => -1;

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(DateTime value)
        {
            // Dispatches to whichever numeric ToString overload matches the type
            // DateAndTime.ToSeconds returns, so the subclass's base decides the output.
            // TryParse(DateTime) below reverses this with DateAndTime.Parse.
            return ToString(DateAndTime.ToSeconds(value));
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(Duration value)
        {
            // Formats the duration as the TotalMilliseconds number in this subclass's style.
            // TryParse(Duration) reads the number back through the Int64 parse and the Duration
            // constructor.
            return ToString(value.TotalMilliseconds);
        }

        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="bool"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public override string TryParse(string text, out bool result)
        {
            // The try covers every exception Convert raises: FormatException for digits outside
            // the base, OverflowException for values beyond Int16, and ArgumentException when
            // ValueBase is not 2, 8, 10 or 16, as with this class's own -1.
            try
            {
                // The words are compared ignoring case before any number parse, so true, False and
                // TRUE succeed in every base.
                if (String.Compare(text, "TRUE", true) == 0)
                {
                    result = true;
                    return null;
                }

                if (String.Compare(text, "FALSE", true) == 0)
                {
                    result = false;
                    return null;
                }

                // Reads the text as a number in this formatter's base, and only 0 and 1 are
                // accepted. In base 10, 1 gives true, 2 parses but reaches the InvalidValue
                // message, and abc throws into the catch. In base 16, the text 10 is sixteen and
                // is rejected the same way as 2.
                text = TryConvertBaseHex(text, this.ValueBase);
                int v = Convert.ToInt16(text, this.ValueBase);
                if (v == 0)
                {
                    result = false;
                    return null;
                }

                if (v == 1)
                {
                    result = true;
                    return null;
                }

                // A well-formed number other than 0 or 1 gets a message quoting the text, unlike
                // unreadable input below, which gets the generic boolean message.
                result = false;
                return String.Format(TargetingStrings.InvalidValue, text);
            }
            catch
            {
                result = false;
                return String.Format(TargetingStrings.InputNotRecognized, TargetingStrings.Boolean);
            }
        }

        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="SByte"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public override string TryParse(string text, out SByte result)
        {
            // Strips a leading base# prefix so the output of Hexadecimal or Binary ToString parses
            // back. In base 16, Convert.ToSByte reads two-digit text as two's complement, so 16#80
            // becomes 80 and then -128. In base 10 a leading minus sign is accepted, and 200
            // overflows into the catch.
            text = TryConvertBaseHex(text, this.ValueBase);

            try
            {
                result = Convert.ToSByte(text, this.ValueBase);
                return null;
            }
            catch
            {
                result = 0;
                return String.Format(TargetingStrings.InputNotRecognized, TargetingStrings.ByteSigned);
            }
        }

        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="Byte"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public override string TryParse(string text, out Byte result)
        {
            text = TryConvertBaseHex(text, this.ValueBase);

            try
            {
                // For example, the hexadecimal text 16#FF gives 255 and the binary text 2#00001111
                // gives 15.
                result = Convert.ToByte(text, this.ValueBase);
                return null;
            }
            catch
            {
                result = 0;
                return String.Format(TargetingStrings.InputNotRecognized, TargetingStrings.Byte);
            }
        }

        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="Int16"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public override string TryParse(string text, out Int16 result)
        {
            text = TryConvertBaseHex(text, this.ValueBase);

            try
            {
                result = Convert.ToInt16(text, this.ValueBase);
                return null;
            }
            catch
            {
                result = 0;
                return String.Format(TargetingStrings.InputNotRecognized, TargetingStrings.BitSigned16);
            }
        }

        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="UInt16"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public override string TryParse(string text, out UInt16 result)
        {
            text = TryConvertBaseHex(text, this.ValueBase);

            try
            {
                result = Convert.ToUInt16(text, this.ValueBase);
                return null;
            }
            catch
            {
                result = 0;
                return String.Format(TargetingStrings.InputNotRecognized, TargetingStrings.BitUnsigned16);
            }
        }

        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="Int32"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public override string TryParse(string text, out Int32 result)
        {
            text = TryConvertBaseHex(text, this.ValueBase);

            try
            {
                // The hexadecimal output 16#FFFFFFFF parses back to -1, because base-16 Convert
                // reads full-width digits as two's complement, so negative values round-trip
                // through the Hexadecimal formatter.
                result = Convert.ToInt32(text, this.ValueBase);
                return null;
            }
            catch
            {
                result = 0;
                return String.Format(TargetingStrings.InputNotRecognized, TargetingStrings.BitSigned32);
            }
        }

        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="UInt32"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public override string TryParse(string text, out UInt32 result)
        {
            text = TryConvertBaseHex(text, this.ValueBase);

            try
            {
                result = Convert.ToUInt32(text, this.ValueBase);
                return null;
            }
            catch
            {
                result = 0;
                return String.Format(TargetingStrings.InputNotRecognized, TargetingStrings.BitUnsigned32);
            }
        }

        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="Int64"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public override string TryParse(string text, out Int64 result)
        {
            text = TryConvertBaseHex(text, this.ValueBase);

            try
            {
                result = Convert.ToInt64(text, this.ValueBase);
                return null;
            }
            catch
            {
                result = 0;
                return String.Format(TargetingStrings.InputNotRecognized, TargetingStrings.BitSigned64);
            }
        }

        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="UInt64"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public override string TryParse(string text, out UInt64 result)
        {
            text = TryConvertBaseHex(text, this.ValueBase);

            try
            {
                // This UInt64 parse also serves TryParse(DateTime) below.
                result = Convert.ToUInt64(text, this.ValueBase);
                return null;
            }
            catch
            {
                result = 0;
                return String.Format(TargetingStrings.InputNotRecognized, TargetingStrings.BitUnsigned64);
            }
        }

        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="DateTime"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public override string TryParse(string text, out DateTime result)
        {
            // Starts from DateAndTime.MinValue so the out value is defined on failure, then reads
            // the text as a UInt64 in this base. DateAndTime.Parse is called only when no message
            // came back, and the message from the UInt64 parse, including its unsigned 64-bit
            // label, is returned unchanged.
            result = DateAndTime.MinValue;
            UInt64 secs;
            string error = TryParse(text, out secs);
            if (String.IsNullOrEmpty(error))
                result = DateAndTime.Parse(secs);
            return error;
        }

        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="Duration"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public override string TryParse(string text, out Duration result)
        {
            // Follows the same pattern with the Int64 parse, so in base 10 a leading minus sign is
            // accepted. On failure the result stays new Duration(0L) and the Int64 message is
            // passed through.
            result = new Duration(0L);
            long v;
            string error = TryParse(text, out v);
            if (String.IsNullOrEmpty(error))
                result = new Duration(v);
            return error;
        }

        /// <summary>
        /// Removes a base#digits prefix that matches this formatter's base, so 16#00FF becomes 00FF
        /// in base 16 and 2#0101 becomes 0101 in base 2. Text without the prefix, or a base of -1,
        /// is returned unchanged.
        /// </summary>
        private static string TryConvertBaseHex(string text, int valueBase)
        {
            // The base is interpolated into the pattern, so base 10 also strips 10#42. The digit
            // class allows hex digits in every base: 2#12 is stripped to 12, which Convert then
            // rejects in base 2. The anchors keep the prefix when other characters follow the
            // digits.
            if (valueBase != -1 && Regex.IsMatch(text, $"^{valueBase}#[0-9a-fA-F]+$"))
                text = text.Substring($"{valueBase}#".Length);
            return text;
        }
    }
}
