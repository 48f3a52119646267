/*
 * Builds the date-time request frame on demand: slave address, function code 105 and two zero
 * bytes, so slave 1 gives 01 69 00 00 with no CRC. Both frame properties rebuild their arrays on
 * every read. TransactionId is not placed in the frame, and Initialize ignores its input.
 */
using ObvaVex.Modbus.Message;
using System.Collections.Generic;
namespace ObvaVex.Commissioning.Mobile.Modbus
{
	public class ModbusDateTimeRequest : IModbusMessage
	{
        private const byte FUNCTION_CODE = 105;

        public byte FunctionCode { get; set; } = FUNCTION_CODE;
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
					FunctionCode
				};
				list.AddRange(new byte[2]);
				return list.ToArray();
			}
		}

		public ModbusDateTimeRequest(byte slaveAddress)
		{
			SlaveAddress = slaveAddress;
		}

		public void Initialize(byte[] frame)
		{
		}
	}
}
