/*
 * Builds a data-segment request: a four-byte start address at indices 3-6, a count byte at 7 and
 * the data from index 8. It keeps its own copy of the data.
 */
using System;
namespace ObvaVex.Commissioning.Mobile.Modbus
{
	public class SendDataSegmentRequest : BootLoaderMessage
	{
		uint startingAddress;
		byte nOfByte;
		byte[] data;

		/// <summary>
		/// True only when the data is non-empty and every byte is 0xFF.
		/// </summary>
		public bool IsDataFF
		{
			get
			{
				if(data == null || data.Length == 0)
					return false;

				for(int i = 0; i < data.Length; i++)
				{
				    if (data[i] != 0xFF)
					{
						return false;
					}
				}
				return true;
			}
		}
		public SendDataSegmentRequest(uint startingAddress, byte[] data, int startIndex = -1, int length = -1)
		{
			// The default -1 sends the whole array; length is replaced only in that case.
			if(startIndex == -1)
			{
				startIndex = 0;
				length = data.Length;
			}
			BuildFrame(7 + length, 6);
			this.startingAddress = startingAddress;
			Array.Copy(BigEndianBytesConverter.GetBytes(startingAddress), 0, MessageFrame, 3, 4);
			// Keeps only the low eight bits of length, so 300 becomes 44.
			nOfByte = (byte)length;
			MessageFrame[7] = nOfByte;
			this.data = new byte[length];
			Array.Copy(data, startIndex, this.data, 0, length);
			Array.Copy(this.data, 0, MessageFrame, 8, length);
		}
	}
}
