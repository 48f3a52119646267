/*
 * Builds a read-back request with a four-byte start address at indices 3-6 and a two-byte byte
 * count at 7-8. Both values are also kept in private fields.
 */
using System;
namespace ObvaVex.Commissioning.Mobile.Modbus
{

    public class ReadBackRequest : BootLoaderMessage
    {
        uint startingAddress;
        ushort nOfByte;

        public ReadBackRequest(uint startingAddress, ushort nOfByte)
        {
            this.BuildFrame(8, 8);
            this.startingAddress = startingAddress;
            Array.Copy(BigEndianBytesConverter.GetBytes(startingAddress), 0, this.MessageFrame, 3, 4);
            this.nOfByte = nOfByte;
            Array.Copy(BigEndianBytesConverter.GetBytes(nOfByte), 0, this.MessageFrame, 7, 2);

        }
    }
}
