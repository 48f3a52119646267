/*
 * Serializes a data breakpoint's configuration into 7 bytes: 4 from the address, 2 from the length
 * and 1 for the mask. Id is not written.
 */
using System;

namespace ObvaVex.Communication.CommMasterTypes
{
	public struct DataBreakPointInfo
	{
		public UInt16 Id;							//!< Id of the breakpoint
		public DataBreakPointConfig Config;          //!< Configuration of the breakpoint	


		public byte[] GetBytes()
		{
			byte[] tmp = new byte[4 + 2 + 1];
			int Counter = 0;
			Buffer.BlockCopy(BitConverter.GetBytes(Config.Address), 0, tmp, Counter, 4); Counter += 4;
			Buffer.BlockCopy(BitConverter.GetBytes(Config.Length), 0, tmp, Counter, 2); Counter += 2;
			// Only the first byte of the 2-byte short is copied, which is the low byte on
			// little-endian hosts.
			Buffer.BlockCopy(BitConverter.GetBytes((short)Config.Mask), 0, tmp, Counter, 1); Counter += 1;
			return tmp;
		}
	}
}
