/*
 * Stop bit setting as a code: one stop bit is 0 and two is 1.
 */
namespace ObvaVex.Commissioning.Mobile.Modbus
{
    public enum ProtocolStopbit
    {
        StopBit1 = 0
        , StopBit2 = 1,
    }
}
