using System;

namespace ObvaVex.Targeting
{
    [Flags]
    public enum SmartPacketBinary : Int32
    {
        None        = 0x00,
        Boot         = 0x01,
        Firmware    = 0x02,
        Application = 0x04,

        // Other names of the binaries above
        Bootloader  = Boot
    }
}
