using ObvaVex.Modbus.IO;
namespace ObvaVex.Modbus.Device
{
    /// <summary>
    /// A Modbus TCP master (MBAP framing)
    /// </summary>
    public class ModbusIpMaster : ModbusMaster
    {
        private ModbusIpMaster(ModbusTransport transport) : base(transport)
        {
        }

        public static ModbusIpMaster CreateIp(IStreamResource streamResource)
        {
            return new ModbusIpMaster(new ModbusIpTransport(streamResource));
        }
    }
}
