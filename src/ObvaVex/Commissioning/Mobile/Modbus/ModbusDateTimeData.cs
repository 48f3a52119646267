/*
 * Wraps the data bytes of a date-time reply. The array is stored by reference, and ByteCount is
 * its length cast to byte, so 256 bytes would report 0.
 */
using ObvaVex.Modbus.Data;
namespace ObvaVex.Commissioning.Mobile.Modbus
{
    public class ModbusDateTimeData : IModbusMessageDataCollection
    {
        public byte[] NetworkBytes
        {
            get;
        }

        public byte ByteCount
        {
            get
            {
                return (byte)NetworkBytes.Length;
            }
        }

        public ModbusDateTimeData(byte[] bytes)
        {
            NetworkBytes = bytes;
        }
    }
}
