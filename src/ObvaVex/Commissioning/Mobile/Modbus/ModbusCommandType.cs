/*
 * Direction of a Modbus command: Read is 0 and Write is 1.
 */
namespace ObvaVex.Commissioning.Mobile.Modbus
{
    public enum ModbusCommandType
    {
        Read,
        Write,
    }
}
