/*
 * Bit flags for parameter attributes in a 64-bit value, one per bit from 0 to 61, combined with OR
 * and tested with masks or HasFlag. The alias names at the end reuse existing bits rather than
 * adding new ones.
 */
using System;

namespace ObvaVex.Targeting
{
    [Flags]
    public enum ParameterAttributes : ulong
    {
        None = 0x00000000,                // 0

        /// <summary>
        /// Shifts up to 1 &lt;&lt; 30 stay within int range and widen to ulong unchanged.
        /// </summary>
        DateTrigger = 0x00000001,           // 1<<0
        DateSet = 1 << 1,
        DateTimeZone = 1 << 2,
        System = 1 << 3,
        Password = 1 << 4,

        AlarmMasterReset = 1 << 5,
        AlarmCode = 1 << 6,
        AlarmStatus = 1 << 7,
        AlarmTimestamp = 1 << 8,

        Retain = 1 << 9,
        Configurable = 1 << 10,
        Cloneable = 1 << 11,
        Visibility = 1 << 12,
        DateGet = 1 << 13,

        AlarmActive = 1 << 14,
        AlarmActiveCode = 1 << 15,

        LogAlarmReset = 1 << 16,
        PrivetAccess = 1 << 17,
        UserBool = 1 << 18,
        ObserverForCloningAction = 1 << 19,

        Admin = 1 << 20,
        AlarmAccessOwner = 1 << 21,
        AlarmHistory = 1 << 22,
        AlarmVarHardStop = 1 << 23,
        AlarmVarManualReset = 1 << 24,
        AlarmsLog = 1 << 25,
        Archive = 1 << 26,
        ArchiveData = 1 << 27,
        ArchiveODE = 1 << 28,
        Bypass = 1 << 29,
        CURVE = 1 << 30,
        /// <summary>
        /// From bit 31 the shift uses 1UL, since 1 &lt;&lt; 31 in int is negative and could not be
        /// a ulong constant.
        /// </summary>
        CanHideUI = 1UL << 31,
        ColdFix = 1UL << 32,
        Commissionable = 1UL << 33,
        Diagnostic = 1UL << 34,
        DigitalInput = 1UL << 35,
        ErrorHistory = 1UL << 36,
        GDO = 1UL << 37,
        GDOs = 1UL << 38,
        GetFaultClear = 1UL << 39,
        Grouped = 1UL << 40,
        IsLocal = 1UL << 41,
        LegacyDateTime = 1UL << 42,
        Lock = 1UL << 43,
        MegolinkAlarms = 1UL << 44,
        Option = 1UL << 45,
        PleaseWatch = 1UL << 46,
        PriberoProfile = 1UL << 47,
        PriberoStored = 1UL << 48,
        ReadOnRestart = 1UL << 49,
        ReadOnly = 1UL << 50,
        Reserved = 1UL << 51,
        SettableByMaintainer = 1UL << 52,
        SettableByOEM = 1UL << 53,
        Subsystem = 1UL << 54,
        SyncWithDevice = 1UL << 55,
        UMALWatch = 1UL << 56,
        WarmFix = 1UL << 57,
        WarningHistory = 1UL << 58,
        WizardDescription = 1UL << 59,
        WizardGroup = 1UL << 60,
        /// <summary>
        /// Write is the highest bit in use, 1UL &lt;&lt; 61; bits 62 and 63 are free.
        /// </summary>
        Write = 1UL << 61,

        // NOTE: adding new attributes require an update to the codesys modbus target xml and pribero target special notes

        // Other names of the attributes above
        SyncDateAndTime = DateTrigger,
        /// <summary>
        /// Aliases carry their target's value, so SetTimeReqBit and SyncDateAndTime both test bit
        /// 0, and Enum.ToString may show any one of the shared names.
        /// </summary>
        SetTimeReqBit = DateTrigger,
        DateAndTime = DateSet,
        SetTimeValue = DateSet,
        TimeZone = DateTimeZone,
        SetTimeParameter = DateTimeZone,
        CurrentDateAndTime = DateGet,
        AlarmReset = AlarmMasterReset,
        AlarmResetVar = AlarmMasterReset,
        IsLogAlarmID = AlarmCode,
        IsLogAlarmStatus = AlarmStatus,
        IsLogAlarmTimeStamp = AlarmTimestamp,
        NetworkVisibility = Visibility,
        Alarm = AlarmActive,
        /// <summary>
        /// LogReset and EraseLogAlarms both equal LogAlarmReset, bit 16.
        /// </summary>
        LogReset = LogAlarmReset,
        EraseLogAlarms = LogAlarmReset
    }
}
