/*
 * Adds and checks the Modbus RTU CRC-16 on byte frames; ModRTU_CRC computes it and it is appended
 * as two trailing bytes.
 */
using ObvaVex.Utils;
using System;
using System.Linq;
namespace ObvaVex.Commissioning.Mobile.Modbus
{
	public static class ModbusHelper
	{
		public static byte[] AddCRCToFrame(int slaveAddress, byte[] frame)
		{
			// Adds three bytes: the slave address at index 0 and the two CRC bytes at the end. The
			// CRC covers the address plus the frame.
			byte[] array = new byte[frame.Length + 3];
			Array.Copy(frame, 0, array, 1, frame.Length);
			array[0] = (byte)slaveAddress;
			byte[] array2 = ModRTU_CRC(array.Take(array.Length - 2).ToArray<byte>());
			array[array.Length - 2] = array2[0];
            array[array.Length - 1] = array2[1];
			return array;
		}

        public static byte[] AddCRCToFrame(byte[] frame)
        {
            if (frame.Length < 4)
            {
                return null;
            }
            byte[] array = new byte[frame.Length + 2];
            byte[] array2 = ModRTU_CRC(frame);
            Array.Copy(frame, array, frame.Length);
            array[array.Length - 2] = array2[0];
            array[array.Length - 1] = array2[1];
            return array;
        }

        public static bool IsCRCCorrect(byte[] frame)
		{
			if (frame.Length < 4)
			{
				return false;
			}
            byte[] array = frame.Take(frame.Length - 2).ToArray<byte>();
			byte[] array2 = ModRTU_CRC(array);
			return array2[0] == frame[frame.Length - 2] && array2[1] == frame[frame.Length - 1];
		}

		private static byte[] ModRTU_CRC(byte[] frame)
		{
			// Standard Modbus CRC: start at 0xFFFF, then shift right eight times per byte, XORing
			// with 0xA001 whenever the bit shifted out was 1.
			ushort num = 65535;
			for (int i = 0; i < frame.Length; i++)
			{
				num ^= (ushort)frame[i];
				for (int j = 8; j != 0; j--)
				{
					if ((num & 1) != 0)
					{
						num >>= 1;
						num ^= 40961;
					}
					else
					{
	                    num >>= 1;
					}
				}
            }
            // BitConverter gives host byte order, low byte first on little-endian machines, and
            // that is the order written at the frame end.
            return BitConverter.GetBytes(num);
		}
	}
}
