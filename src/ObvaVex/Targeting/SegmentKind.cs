/*
 * Segment kinds as Int32, with Retentive and VM as aliases.
 */
using System;

namespace ObvaVex.Targeting
{
    public enum SegmentKind : Int32
    {
        /// <summary>
        /// Invalid is -1, so default(SegmentKind) is Global, not Invalid.
        /// </summary>
        Invalid = -1,
        Global = 0,
        Retain = 1,
        Input = 2,
        Output = 3,
        Memory = 4,
        Constant = 5,
        Ram = 6,
        Nonvolatile = 7,

        // Other names of the kinds above
        Retentive = Retain,
        VM = Memory
    }
}
