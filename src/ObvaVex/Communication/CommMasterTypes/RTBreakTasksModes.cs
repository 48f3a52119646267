/*
 * Chooses whether a break stops only the tasks involved or every task. The values are shown
 * through LocalizedEnumConverter.
 */
using System.ComponentModel;

namespace ObvaVex.Communication.CommMasterTypes
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum RTBreakTasksModes : byte
    {
        BreakOnlyInvolvedTasks,
        BreakAllTasks,
    }
}
