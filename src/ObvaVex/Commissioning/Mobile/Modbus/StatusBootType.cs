/*
 * Bootloader state, numbered implicitly: exit is 0, enter is 1 and unknown is 2.
 */
namespace ObvaVex.Commissioning.Mobile.Modbus
{
    public enum StatusBootType
    {
        ExitFromBootloader,
        EnterInBootloader,
        unknown
    }
}
