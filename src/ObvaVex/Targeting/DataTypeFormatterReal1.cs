/*
 * Formats reals with the pattern 0.0, one decimal, rounded: 2.46 prints as 2.5 and 3 as 3.0.
 * Parsing comes from DataTypeFormatterReal.
 */
using ObvaVex.Targeting.Resources;

namespace ObvaVex.Targeting
{
    /// <summary>
    /// Formats and Parses real values with 1 digit.
    /// </summary>
    public sealed class DataTypeFormatterReal1 : DataTypeFormatterReal
    {
        /// <summary>
        /// Filled on the first access to Instance and reused afterwards; the private constructor
        /// leaves Instance as the only way to get an object.
        /// </summary>
        static DataTypeFormatterReal1 instance;

        /// <summary>
        /// Gets a shared instance of the <see cref="DataTypeFormatterReal1"/> class.
        /// </summary>
        public static DataTypeFormatterReal1 Instance =>
            instance ?? (instance = new DataTypeFormatterReal1());

        /// <summary>
        /// Gets the description of the format.
        /// </summary>
        public override string Description => TargetingStrings.DecimalWith1Digit;
          
        /// <summary>
        /// Initializes a new instance of the <see cref="DataTypeFormatterReal1"/> class.
        /// </summary>
        DataTypeFormatterReal1() : base(1) { }
    }
}
