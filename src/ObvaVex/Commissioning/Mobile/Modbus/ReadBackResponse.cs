/*
 * Parses a read-back reply: start address at indices 3-6, count at 7-8, then that many data bytes
 * from index 9.
 */
using System;
namespace ObvaVex.Commissioning.Mobile.Modbus
{
	public class ReadBackResponse : BootLoaderMessage
	{
		uint startingAddress;
		ushort nOfByte;
		byte[] data;
		public UInt32 StartingAddress { get { return startingAddress; } }
		public ushort NOfByte { get { return nOfByte; } }
		public byte[] Data { get { return data; } }

        public ReadBackResponse()
        {
        }

        protected override void FillResponse()
        {
            base.FillResponse();

            startingAddress = BigEndianBytesConverter.ToUInt32(MessageFrame, 3);
            nOfByte = BigEndianBytesConverter.ToUInt16(MessageFrame, 7);
            // For example, a count of 4 takes indices 9-12. A frame shorter than 9 plus the count
            // makes Array.Copy throw.
            data = new byte[nOfByte];
            Array.Copy(MessageFrame, 9, data, 0, nOfByte);
        }
    }
}
