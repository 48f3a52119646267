/*
 * Packed layout of a data breakpoint: 4 + 2 + 1 = 7 bytes with no padding, which matches
 * DataBreakPointConfigSize.
 */
using System.Runtime.InteropServices;

namespace ObvaVex.Communication.CommMasterTypes
{
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Unicode, Size = DataBreakPointConfigSize)]
    public struct DataBreakPointConfig
    {
        public uint Address;
        public ushort Length;
        public byte Mask;

        public const int DataBreakPointConfigSize = 7;
    }
}
