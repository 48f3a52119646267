using System;

namespace ObvaVex.Targeting
{
    [Flags]
    public enum ParameterAttributes : uint
    {
        None = 0x00000000,                // 0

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

        LogAlarmReset = 1 << 16
        // NOTE: adding new attributes require an update to the codesys modbus target xml and pribero target special notes
    }
}
