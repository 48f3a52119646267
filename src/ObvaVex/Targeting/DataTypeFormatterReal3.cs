/*
 * Formats reals with the pattern 0.000, three decimals, rounded and padded: 3.14159 prints as
 * 3.142 and 2 as 2.000. Parsing comes from DataTypeFormatterReal.
 */
using ObvaVex.Targeting.Resources;

namespace ObvaVex.Targeting
{
    /// <summary>
    /// Formats and Parses real values with 3 digits.
    /// </summary>
    public sealed class DataTypeFormatterReal3 : DataTypeFormatterReal
    {
        /// <summary>
        /// Filled on the first access to Instance and reused afterwards; the private constructor
        /// leaves Instance as the only way to get an object.
        /// </summary>
        static DataTypeFormatterReal3 instance;

        /// <summary>
        /// Gets a shared instance of the <see cref="DataTypeFormatterReal3"/> class.
        /// </summary>
        public static DataTypeFormatterReal3 Instance =>
            instance ?? (instance = new DataTypeFormatterReal3());

        /// <summary>
        /// Gets the description of the format.
        /// </summary>
        public override string Description => TargetingStrings.DecimalWith3Digits;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataTypeFormatterReal3"/> class.
        /// </summary>
        DataTypeFormatterReal3() : base(3) { }
    }
}
