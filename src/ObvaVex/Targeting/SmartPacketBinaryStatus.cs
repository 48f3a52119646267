/*
 * Status values for a packet binary, numbered from zero; Unknown is the default.
 */
using System;

namespace ObvaVex.Targeting
{
    public enum SmartPacketBinaryStatus : Int32
    {
        Unknown,
        Present,
        NotPresent,
        Reference,
        Invalid,
        VersionMatching,
        VersionNotMatching,
    }
}
