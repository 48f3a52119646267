/*
 * Bit forms of the two ExtraData switches, one bit for each switch.
 */
using System;

namespace ObvaVex.Communication.CommMasterTypes
{
    [Flags]
    public enum ExtraDataFlags : byte
    {
        ExtraDataForceModbusEncapsulationFlag = 1,
        ExtraDataForceFramesEncapsulationFlag = 2,
    }
}
