/*
 * Two switches that force one encapsulation; ExtraDataFlags holds the matching bits.
 */
namespace ObvaVex.Communication.CommMasterTypes
{
    public struct ExtraData
    {
        public bool ForceModbusEncapsulation;
        public bool ForceFramesEncapsulation;

    }
}
