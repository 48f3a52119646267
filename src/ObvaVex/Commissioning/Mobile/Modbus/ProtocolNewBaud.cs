/*
 * Baud rate settings stored as codes 0 to 9, not as the rates themselves: NewBaud9600 is 2 and
 * NewBaud115200 is 6.
 */
namespace ObvaVex.Commissioning.Mobile.Modbus
{
    public enum ProtocolNewBaud
    {
        NewBaud2400   = 0,
        NewBaud4800   = 1,
        NewBaud9600   = 2,
        NewBaud19200  = 3,
        NewBaud38400  = 4,
        NewBaud57600  = 5,
        NewBaud115200 = 6,
        NewBaud230400 = 7,
        NewBaud460800 = 8,
        NewBaud921600 = 9
    }
}
