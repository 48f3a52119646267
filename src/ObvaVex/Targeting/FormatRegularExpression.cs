/*
 * Regular-expression patterns for quoted or dollar-coded character literals and for based values.
 */
namespace ObvaVex.Targeting
{
    public static class FormatRegularExpression
    {
        /// <summary>
        /// Each pattern is anchored with ^ and $, so the whole input must match.
        /// </summary>
        public const string RegularCharAsciiWithApex = @"^'.'$";
        public const string RegularCharAsciiDollar = @"^[$][A-Za-z0-9]{2}$";
        public const string RegularCharAsciiDollarWithApex = @"^'[$][A-Za-z0-9]{2}'$";
        public const string RegularCharUnicodeWithApex = @"^"".""$";
        public const string RegularCharUnicodeDollar = @"^[$][A-Za-z0-9]{4}$";
        public const string RegularCharUnicodeDollarWithApex = @"^""[$][A-Za-z0-9]{4}""$";
        /// <summary>
        /// Carries a {0} string.Format placeholder before '#'.
        /// </summary>
        public const string RegularValueToBase = @"^{0}#[0-9a-fA-F]+$";
    }
}
