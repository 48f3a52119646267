/*
 * Outcome of an operation, numbered implicitly from Ok as 0 through ModbusError as 6.
 */
namespace ObvaVex.Commissioning.Mobile.Modbus
{
    public enum OperationResponse
    {
        Ok,
        Error,
        Timeout,
        Custom,
        Request,
        UnhandledException,
        ModbusError
    }
}
