/*
 * Modbus exception codes as carried in an exception response; the values follow the standard
 * codes, and no member takes 0x09.
 */
namespace ObvaVex.Commissioning.Mobile.Modbus
{
	public enum ModbusException
	{
		IllegalFunction = 0x01,
		IllegalDataAddress = 0x02,
		IllegalDataValue = 0x03,		
		SlaveDeviceFailure = 0x04,
		Acknowledge = 0x05,
		SlaveDeviceBusy = 0x06,
		NegativeAcknowledge = 0x07,
		MemoryParityError = 0x08,
		GatewayPathUnavailable = 0x0A,
		GatewayTargetDeviceFailedtoRespond = 0x0B,
	}
}
