using ObvaVex.Targeting;

namespace ObvaVex.Commissioning.DataModels
{
    /// <summary>Groups of data kinds, to test a kind with <see cref="DataKindExtensions.MatchWith"/></summary>
    public static class DataKindInfo
    {
        /// <summary>Boolean</summary>
        public const DataKind Bool = DataKind.BOOL;

        /// <summary>Signed integers</summary>
        public const DataKind Signed = DataKind.ANY_SIGNED;

        /// <summary>Unsigned integers and bit strings (BYTE, WORD, DWORD, LWORD)</summary>
        public const DataKind Unsigned = DataKind.ANY_UNSIGNED | DataKind.ANY_BYTE;

        /// <summary>Floating point numbers</summary>
        public const DataKind Float = DataKind.ANY_REAL;

        /// <summary>Durations (TIME, LTIME)</summary>
        public const DataKind Duration = DataKind.ANY_DURATION;

        /// <summary>Every kind written as a number (integers, bit strings and floating point)</summary>
        public const DataKind Numeric = Signed | Unsigned | Float;
    }
}
