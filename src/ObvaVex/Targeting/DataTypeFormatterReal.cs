/*
 * Formats real and integer values with one .NET numeric format string, always in the invariant
 * culture. The constructor builds that string from a digit count, an optional-digit count or the
 * exponential flag. Every ToString overload applies the same string. Every TryParse overload reads
 * the text with double.Parse in the invariant culture, then narrows or truncates it to the target
 * type, so a point is the decimal separator in both directions. Subclasses only pick constructor
 * arguments. Overloads not overridden here, such as bool or byte arrays, still return the base
 * NotSupported text.
 */
using System;
using System.Globalization;
using ObvaVex.Targeting.Resources;

namespace ObvaVex.Targeting
{
    /// <summary>
    /// Defines a base class for formatting and parsing real values.
    /// </summary>
    public abstract class DataTypeFormatterReal : DataTypeFormatter
    {
        /// <summary>
        /// Built once in the constructor and shared by all ToString overloads.
        /// </summary>
        readonly string format;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataTypeFormatterReal"/> class.
        /// </summary>
        /// <param name="zeros">Zeros.</param>
        /// <param name="opt">Optional.</param>
        /// <param name="isExp">Exponential.</param>
        protected DataTypeFormatterReal(int zeros, int opt = 0, bool isExp = false)
        {
            // Starts with 0. and appends zeros required digits and then opt optional ones, so
            // base(1, 9) gives 0.0######### and base(3) gives 0.000.
            var fmt = new System.Text.StringBuilder("0.");
            if (isExp)
            {
                // The exponential form discards that prefix and uses the standard format e alone,
                // ignoring zeros and opt, so 1234.5 prints as 1.234500e+003.
                fmt.Clear();
                fmt.Append('e');
            }
            else
            {
                fmt.Append('0', zeros);
                fmt.Append('#', opt);
            }
            this.format = fmt.ToString();
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(float value)
        {
            // The invariant culture keeps the point as separator whatever the user's locale,
            // matching the culture the parses use. With 0.000, the value 2.5 prints as 2.500 and
            // reads back as 2.5.
            return value.ToString(this.format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(double value)
        {
            return value.ToString(this.format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(sbyte value)
        {
            // Integer types accept the same format strings, so 5 prints as 5.0 with 0.0 and as
            // 5.000000e+000 with e. This is what lets the exponential formatter appear in the
            // integer list.
            return value.ToString(this.format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(byte value)
        {
            return value.ToString(this.format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(short value)
        {
            return value.ToString(this.format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(ushort value)
        {
            return value.ToString(this.format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(int value)
        {
            return value.ToString(this.format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(uint value)
        {
            return value.ToString(this.format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(long value)
        {
            return value.ToString(this.format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(ulong value)
        {
            return value.ToString(this.format, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="float"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public override string TryParse(string text, out float result)
        {
            try
            {
                // Parses as double and narrows to the nearest float. The default styles of
                // double.Parse accept a sign, a decimal point, an exponent and thousands
                // separators, so 1.234500e+003 and 1,000.5 both succeed. Null, empty or
                // non-numeric text throws into the catch.
                result = (float)double.Parse(text, CultureInfo.InvariantCulture);
                return null;
            }
            catch
            {
                result = 0;
                // The float parse and all the integer parses below share this floating-point
                // label; only the double parse uses the double label.
                return String.Format(TargetingStrings.InputNotRecognized, TargetingStrings.FloatingPoint);
            }
        }

        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="SByte"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public override string TryParse(string text, out sbyte result)
        {
            try
            {
                // The cast drops the fractional part toward zero, so 2.9 gives 2, -2.9 gives -2
                // and 1e2 gives 100.
                result = checked((sbyte)double.Parse(text, CultureInfo.InvariantCulture));
                return null;
            }
            catch
            {
                result = 0;
                return String.Format(TargetingStrings.InputNotRecognized, TargetingStrings.FloatingPoint);
            }
        }


        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="Byte"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public override string TryParse(string text, out byte result)
        {
            try
            {
                result = checked((byte)double.Parse(text, CultureInfo.InvariantCulture));
                return null;
            }
            catch
            {
                result = 0;
                return String.Format(TargetingStrings.InputNotRecognized, TargetingStrings.FloatingPoint);
            }
        }

        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="Int16"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public override string TryParse(string text, out short result)
        {
            try
            {
                result = checked((short)double.Parse(text, CultureInfo.InvariantCulture));
                return null;
            }
            catch
            {
                result = 0;
                return String.Format(TargetingStrings.InputNotRecognized, TargetingStrings.FloatingPoint);
            }
        }

        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="UInt16"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public override string TryParse(string text, out ushort result)
        {
            try
            {
                result = checked((ushort)double.Parse(text, CultureInfo.InvariantCulture));
                return null;
            }
            catch
            {
                result = 0;
                return String.Format(TargetingStrings.InputNotRecognized, TargetingStrings.FloatingPoint);
            }
        }

        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="Int32"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public override string TryParse(string text, out int result)
        {
            try
            {
                result = checked((int)double.Parse(text, CultureInfo.InvariantCulture));
                return null;
            }
            catch
            {
                result = 0;
                return String.Format(TargetingStrings.InputNotRecognized, TargetingStrings.FloatingPoint);
            }
        }

        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="UInt32"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public override string TryParse(string text, out uint result)
        {
            try
            {
                result = checked((uint)double.Parse(text, CultureInfo.InvariantCulture));
                return null;
            }
            catch
            {
                result = 0;
                return String.Format(TargetingStrings.InputNotRecognized, TargetingStrings.FloatingPoint);
            }
        }

        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="Int64"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public override string TryParse(string text, out long result)
        {
            try
            {
                result = checked((long)double.Parse(text, CultureInfo.InvariantCulture));
                return null;
            }
            catch
            {
                result = 0;
                return String.Format(TargetingStrings.InputNotRecognized, TargetingStrings.FloatingPoint);
            }
        }

        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="UInt64"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public override string TryParse(string text, out ulong result)
        {
            try
            {
                result = checked((ulong)double.Parse(text, CultureInfo.InvariantCulture));
                return null;
            }
            catch
            {
                result = 0;
                return String.Format(TargetingStrings.InputNotRecognized, TargetingStrings.FloatingPoint);
            }
        }

        /// <summary>
        /// Tries to convert a <see cref="string"/> to <see cref="double"/>.
        /// </summary>
        /// <param name="text">String representation.</param>
        /// <param name="result">Resulting value.</param>
        /// <returns>Error message, <c>null</c> if no errors occured.</returns>
        public override string TryParse(string text, out double result)
        {
            try
            {
                // No narrowing here: the parsed double is the result.
                result = double.Parse(text, CultureInfo.InvariantCulture);
                return null;
            }
            catch
            {
                result = 0;
                return String.Format(TargetingStrings.InputNotRecognized, TargetingStrings.DoubleFloatingPoint);
            }
        }
    }
}
