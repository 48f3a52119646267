using ObvaVex.Modbus.IO;
namespace ObvaVex.Modbus.Device
{
    /// <summary>
    /// A Modbus master on a serial line or a Bluetooth channel (RTU framing)
    /// </summary>
    public class ModbusSerialMaster : ModbusMaster
    {
        private ModbusSerialMaster(ModbusTransport transport) : base(transport)
        {
        }

        public static ModbusSerialMaster CreateRtu(IStreamResource streamResource)
        {
            return new ModbusSerialMaster(new ModbusRtuTransport(streamResource));
        }
    }
}
