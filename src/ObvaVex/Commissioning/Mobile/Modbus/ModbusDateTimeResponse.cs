/*
 * Holds a date-time reply parsed by Initialize, and can rebuild it as bytes through MessageFrame
 * and ProtocolDataUnit.
 */
using ObvaVex.Modbus.Message;
using System;
using System.Collections.Generic;
using System.Linq;
namespace ObvaVex.Commissioning.Mobile.Modbus
{
    public class ModbusDateTimeResponse : IModbusMessage
    {
        public byte FunctionCode { get; set; }
        public byte ByteCount { get; set; }

        public byte SlaveAddress
        {
            get;
            set;
        }

        public ushort TransactionId
        {
            get;
            set;
        }

        public ModbusDateTimeData Data { get; set; }

        public byte[] MessageFrame
        {
            get
            {
                List<byte> list = new List<byte>
                {
                    SlaveAddress
                };
                list.AddRange(ProtocolDataUnit);
                return list.ToArray();
            }
        }

        public byte[] ProtocolDataUnit
        {
            get
            {
                List<byte> list = new List<byte>
                    {
                     FunctionCode,
                     ByteCount
                    };
                // Uses ByteCount as stored rather than the data length, and throws
                // NullReferenceException if read before Initialize sets Data.
                list.AddRange(Data.NetworkBytes);
                return list.ToArray();
            }
        }

        public void Initialize(byte[] frame)
        {
            if (frame == null)
            {
                throw new ArgumentNullException(nameof (frame));
            }
            // A frame shorter than three bytes throws IndexOutOfRangeException here.
            SlaveAddress = frame[0];
            FunctionCode = frame[1];
            ByteCount = frame[2];
            // Take stops at the frame's end without error, so Data can be shorter than ByteCount,
            // and bytes past the count, such as a trailing CRC, are dropped. For example, 01 69 02
            // AA BB C1 C2 gives Data AA BB.
            Data = new ModbusDateTimeData(frame.Skip(3).Take(ByteCount).ToArray());
        }

        public ModbusDateTimeResponse()
        {
        }

    }
}
