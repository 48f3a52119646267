/*
 * The four Modbus data tables, numbered 0 to 3 starting from coils.
 */
namespace ObvaVex.Commissioning.Mobile.Modbus
{
    // Define the Modbus types
    public enum ModbusKind
    {
        CoilStatus = 0,
        InputStatus = 1,
        HoldingRegister = 2,
        InputRegister = 3
    }
}
