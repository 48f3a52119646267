/*
 * Prints floats and doubles in the general form instead of a fixed pattern. It passes the same
 * constructor arguments as the exponential formatter, so its integer overloads still use the
 * format e. Its two real overloads call ToString with only the invariant culture, so 2.5 prints as
 * 2.5 and 1e20 as 1E+20. Parsing comes from DataTypeFormatterReal.
 */
using System.Globalization;
using ObvaVex.Targeting.Resources;

namespace ObvaVex.Targeting
{
    /// <summary>
    /// Formats and Parses real values in general format.
    /// </summary>
    public sealed class DataTypeFormatterRealGeneral : DataTypeFormatterReal
    {
        /// <summary>
        /// Filled on the first access to Instance and reused afterwards; the private constructor
        /// leaves Instance as the only way to get an object.
        /// </summary>
        static DataTypeFormatterRealGeneral instance;

        /// <summary>
        /// Gets a shared instance of the <see cref="DataTypeFormatterRealGeneral"/> class.
        /// </summary>
        public static DataTypeFormatterRealGeneral Instance =>
            instance ?? (instance = new DataTypeFormatterRealGeneral());

        /// <summary>
        /// Gets the description of the format.
        /// </summary>
        public override string Description => TargetingStrings.ExponentialForm;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataTypeFormatterRealGeneral"/> class.
        /// </summary>
        DataTypeFormatterRealGeneral() : base(3, 0, true) { }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(float value)
        {
            // No format string means the general format, and with the invariant culture 0.1f
            // prints as 0.1.
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Returns a <see cref="string"/> representing the specified value.
        /// </summary>
        /// <param name="value">Value to format.</param>
        /// <returns>String representing the value.</returns>
        public override string ToString(double value)
        {
            // The double overload follows the same rule, so one third shows more significant
            // digits here than it would as a float.
            return value.ToString(CultureInfo.InvariantCulture);
        }
    }
}
