/*
 * Bit flags for application metadata; Profiling occupies the lowest bit.
 */
using System;

namespace ObvaVex.Targeting
{
    [Flags]
    public enum AppMetaFlags : byte
    {
        Profiling = 0x1,
    }
}
