using System;
using System.Linq;
namespace ObvaVex.Modbus.Message
{
    /// <summary>
    /// A Modbus message kept as its frame: the slave address followed by the protocol data unit
    /// </summary>
    public class ModbusMessage : IModbusMessage
    {
        public byte[] MessageFrame { get; protected set; }

        public byte SlaveAddress
        {
            get { return MessageFrame[0]; }
            set { MessageFrame[0] = value; }
        }

        public byte FunctionCode
        {
            get { return MessageFrame[1]; }
            set { MessageFrame[1] = value; }
        }

        public ushort TransactionId { get; set; }

        public byte[] ProtocolDataUnit
        {
            get { return MessageFrame.Skip(1).ToArray(); }
        }

        public ModbusMessage()
        {
        }

        public ModbusMessage(byte slaveAddress, params byte[] protocolDataUnit)
        {
            MessageFrame = new[] { slaveAddress }.Concat(protocolDataUnit).ToArray();
        }

        public virtual void Initialize(byte[] frame)
        {
            if (frame == null || frame.Length < 2)
            {
                throw new FormatException("Modbus frame too short");
            }
            MessageFrame = frame;
        }
    }
}
