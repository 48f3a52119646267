/*
 * Parity setting as a code: none is 0, odd is 1 and even is 2.
 */
namespace ObvaVex.Commissioning.Mobile.Modbus
{
    public enum ProtocolNewParity
    {
        None        = 0
        , ODDParity  = 1
        , EVENParity = 2,
    }
}
