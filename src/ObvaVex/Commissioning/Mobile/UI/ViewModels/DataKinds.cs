using ObvaVex.Targeting;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    /// <summary>
    /// The groups of data kinds that the parameter editor tells apart (each matched with DataKind.MatchWith).
    /// </summary>
    public static class DataKinds
    {
        /// <summary>Integers and reals, edited with the numeric keyboard.</summary>
        public const DataKind NumericFormats = DataKind.ANY_NUM;

        /// <summary>Time of day.</summary>
        public const DataKind Time = DataKind.TOD;

        /// <summary>Long time of day.</summary>
        public const DataKind TimeOfDay = DataKind.LTOD;

        /// <summary>Date and time.</summary>
        public const DataKind DateAndTime = DataKind.DT;

        /// <summary>Long date and time.</summary>
        public const DataKind DateOfTime = DataKind.LDT;

        /// <summary>Dates.</summary>
        public const DataKind Date = DataKind.DATE | DataKind.LDATE;

        /// <summary>Durations.</summary>
        public const DataKind Duration = DataKind.ANY_DURATION;

        /// <summary>Two-state values.</summary>
        public const DataKind StatedDataTypes = DataKind.BOOL;
    }
}
