using ObvaVex.Modbus.IO;
using ObvaVex.Modbus.Message;
using System;
using System.Linq;
namespace ObvaVex.Modbus.Device
{
    /// <summary>
    /// A Modbus master: reads and writes coils and registers of a slave, and sends other messages, through its <see cref="Transport"/>
    /// </summary>
    public abstract class ModbusMaster : IDisposable
    {
        public ModbusTransport Transport { get; }

        protected ModbusMaster(ModbusTransport transport)
        {
            Transport = transport;
        }

        /// <summary>
        /// FC 1
        /// </summary>
        public bool[] ReadCoils(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return ReadBits(slaveAddress, 1, startAddress, numberOfPoints);
        }

        /// <summary>
        /// FC 2
        /// </summary>
        public bool[] ReadInputs(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return ReadBits(slaveAddress, 2, startAddress, numberOfPoints);
        }

        /// <summary>
        /// FC 3
        /// </summary>
        public ushort[] ReadHoldingRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return ReadRegisters(slaveAddress, 3, startAddress, numberOfPoints);
        }

        /// <summary>
        /// FC 4
        /// </summary>
        public ushort[] ReadInputRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints)
        {
            return ReadRegisters(slaveAddress, 4, startAddress, numberOfPoints);
        }

        /// <summary>
        /// FC 5
        /// </summary>
        public void WriteSingleCoil(byte slaveAddress, ushort coilAddress, bool value)
        {
            Send(slaveAddress, 5, coilAddress, (ushort)(value ? 0xFF00 : 0));
        }

        /// <summary>
        /// FC 6
        /// </summary>
        public void WriteSingleRegister(byte slaveAddress, ushort registerAddress, ushort value)
        {
            Send(slaveAddress, 6, registerAddress, value);
        }

        /// <summary>
        /// FC 15
        /// </summary>
        public void WriteMultipleCoils(byte slaveAddress, ushort startAddress, bool[] data)
        {
            byte[] bytes = new byte[(data.Length + 7) / 8];
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i])
                {
                    bytes[i / 8] |= (byte)(1 << (i % 8));
                }
            }
            Send(slaveAddress, 15, startAddress, (ushort)data.Length, bytes);
        }

        /// <summary>
        /// FC 16
        /// </summary>
        public void WriteMultipleRegisters(byte slaveAddress, ushort startAddress, ushort[] data)
        {
            Send(slaveAddress, 16, startAddress, (ushort)data.Length, data.SelectMany(item => new[] { (byte)(item >> 8), (byte)item }).ToArray());
        }

        /// <summary>
        /// Sends a message that has no method of its own (report slave id, file records, date-time, bootloader frames)
        /// </summary>
        public T ExecuteCustomMessage<T>(IModbusMessage request) where T : IModbusMessage, new()
        {
            return Transport.UnicastMessage<T>(request);
        }

        private bool[] ReadBits(byte slaveAddress, byte functionCode, ushort startAddress, ushort numberOfPoints)
        {
            byte[] data = Read(slaveAddress, functionCode, startAddress, numberOfPoints, (numberOfPoints + 7) / 8);
            return Enumerable.Range(0, numberOfPoints).Select(i => (data[i / 8] & (1 << (i % 8))) != 0).ToArray();
        }

        private ushort[] ReadRegisters(byte slaveAddress, byte functionCode, ushort startAddress, ushort numberOfPoints)
        {
            byte[] data = Read(slaveAddress, functionCode, startAddress, numberOfPoints, 2 * numberOfPoints);
            return Enumerable.Range(0, numberOfPoints).Select(i => (ushort)((data[2 * i] << 8) | data[2 * i + 1])).ToArray();
        }

        /// <summary>
        /// Sends a read request and returns the data of the response, which must hold <paramref name="byteCount"/> bytes
        /// </summary>
        private byte[] Read(byte slaveAddress, byte functionCode, ushort startAddress, ushort numberOfPoints, int byteCount)
        {
            byte[] pdu = Send(slaveAddress, functionCode, startAddress, numberOfPoints).ProtocolDataUnit;
            if (pdu.Length < 2 || pdu[1] != byteCount || pdu.Length != 2 + byteCount)
            {
                throw new FormatException($"Wrong response length to function code {functionCode}");
            }
            return pdu.Skip(2).ToArray();
        }

        /// <summary>
        /// Sends [function code][address][value or count], then the byte count and the data if any
        /// </summary>
        private ModbusMessage Send(byte slaveAddress, byte functionCode, ushort address, ushort value, byte[] data = null)
        {
            byte[] pdu = { functionCode, (byte)(address >> 8), (byte)address, (byte)(value >> 8), (byte)value };
            if (data != null)
            {
                pdu = pdu.Concat(new[] { (byte)data.Length }).Concat(data).ToArray();
            }
            return Transport.UnicastMessage<ModbusMessage>(new ModbusMessage(slaveAddress, pdu));
        }

        public void Dispose()
        {
            Transport.Dispose();
        }
    }
}
