/*
 * Checksum and CRC algorithm choices, numbered implicitly with Checksum8 as 0.
 */
namespace ObvaVex.Commissioning.Mobile.Modbus
{
    public enum CRCAreaType
    {
        Checksum8,
        Checksum16,
        Checksum32,
        CRC16Modbus,
        CRC16CCITT,
        CRC16DNP,
        CRC32,
    }
}
