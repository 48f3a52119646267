/*
 * Log kinds stored as one byte; Periodic is zero, hence the default.
 */
using System;

namespace ObvaVex.Targeting.DataLogs
{
    public enum LogKind : Byte
    {
        Periodic = 0,
        Event = 1,
        Alarm = 2
    }
}
