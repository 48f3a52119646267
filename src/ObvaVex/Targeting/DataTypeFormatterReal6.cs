/*
 * Formats reals with the pattern 0.000000, six decimals, rounded and padded: 1.5 prints as
 * 1.500000. Parsing comes from DataTypeFormatterReal.
 */
using ObvaVex.Targeting.Resources;

namespace ObvaVex.Targeting
{
    /// <summary>
    /// Formats and Parses real values with 6 digits.
    /// </summary>
    public sealed class DataTypeFormatterReal6 : DataTypeFormatterReal
    {
        /// <summary>
        /// Filled on the first access to Instance and reused afterwards; the private constructor
        /// leaves Instance as the only way to get an object.
        /// </summary>
        static DataTypeFormatterReal6 instance;

        /// <summary>
        /// Gets a shared instance of the <see cref="DataTypeFormatterReal6"/> class.
        /// </summary>
        public static DataTypeFormatterReal6 Instance =>
            instance ?? (instance = new DataTypeFormatterReal6());

        /// <summary>
        /// Gets the description of the format.
        /// </summary>
        public override string Description => TargetingStrings.DecimalWith6Digits;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataTypeFormatterReal6"/> class.
        /// </summary>
        DataTypeFormatterReal6() : base(6) { }
    }
}
