/*
 * Formats values with the standard exponential format e. The digit count 3 passed to the base is
 * ignored because the exponential flag is set, so 1234.5 prints as 1.234500e+003 and the integer 5
 * as 5.000000e+000.
 */
using ObvaVex.Targeting.Resources;

namespace ObvaVex.Targeting
{
    /// <summary>
    /// Formats and Parses real values in exponential format.
    /// </summary>
    public sealed class DataTypeFormatterRealExp : DataTypeFormatterReal
    {
        /// <summary>
        /// Filled on the first access to Instance and reused afterwards; the private constructor
        /// leaves Instance as the only way to get an object.
        /// </summary>
        static DataTypeFormatterRealExp instance;

        /// <summary>
        /// Gets a shared instance of the <see cref="DataTypeFormatterRealExp"/> class.
        /// </summary>
        public static DataTypeFormatterRealExp Instance =>
            instance ?? (instance = new DataTypeFormatterRealExp());

        /// <summary>
        /// Gets the description of the format.
        /// </summary>
        public override string Description => TargetingStrings.ExponentialForm;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataTypeFormatterRealExp"/> class.
        /// </summary>
        DataTypeFormatterRealExp() : base(3, 0, true) { }
    }
}
