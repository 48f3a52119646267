/*
 * Data length setting as a code: 8 bits is 0 and 9 bits is 1.
 */
namespace ObvaVex.Commissioning.Mobile.Modbus
{
    public enum ProtocolNewDataLength
    {
        Length8Bit = 0
        , Length9Bit = 1,
    }
}
