/*
 * Fixed binary layout of a code breakpoint's settings, packed with no padding between fields.
 */
using System.Runtime.InteropServices;

namespace ObvaVex.Communication.CommMasterTypes
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode, Size = BreakPointConfigSize)]
    public struct BreakPointConfig
    {
        public ushort PouId;
        public uint Offset;
        public ushort Condition;
        public uint Hit;
        public uint TaskId;          // if 0xFFFFFFFF the breakpoint should work in every task
        public uint InstanceId;
        public ushort ConditionLength;

        /// <summary>
        /// The fields add up to 2+4+2+4+4+4+2 = 22 bytes, so this Size adds no padding. Adding or
        /// resizing a field means updating this constant.
        /// </summary>
        public const int BreakPointConfigSize = 22;
    }
}
