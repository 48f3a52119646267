/*
 * Formats reals with the pattern 0.0#########, which always shows at least one and at most ten
 * decimals: 2 prints as 2.0, 2.5 as 2.5 and one third as 0.3333333333. Parsing comes from
 * DataTypeFormatterReal.
 */
using System;
using ObvaVex.Targeting.Resources;

namespace ObvaVex.Targeting
{
    /// <summary>
    /// Formats and Parses real values with up to 10 decimal digits.
    /// </summary>
    public sealed class DataTypeFormatterRealD : DataTypeFormatterReal
    {
        /// <summary>
        /// Filled on the first access to Instance and reused afterwards; the private constructor
        /// leaves Instance as the only way to get an object.
        /// </summary>
        static DataTypeFormatterRealD instance;

        /// <summary>
        /// Gets a shared instance of the <see cref="DataTypeFormatterRealD"/> class.
        /// </summary>
        public static DataTypeFormatterRealD Instance =>
            instance ?? (instance = new DataTypeFormatterRealD());

        /// <summary>
        /// Gets the description of the format.
        /// </summary>
        public override string Description => TargetingStrings.Decimal;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataTypeFormatterRealD"/> class.
        /// </summary>
        DataTypeFormatterRealD() : base(1, 9) { }
    }
}
