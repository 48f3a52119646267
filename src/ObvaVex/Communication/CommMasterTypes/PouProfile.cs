/*
 * Parses a 12-byte profiling record: instructions, time and calls, as 4-byte values at offsets 0,
 * 4 and 8.
 */
using System;

namespace ObvaVex.Communication.CommMasterTypes
{
	public struct PouProfile
	{
		public uint Instructions;
		public uint Time;
		public uint Calls;

		public const int PouProfileSize = 12;


		public PouProfile(byte[] data)
		{
			Instructions = BitConverter.ToUInt32(data, 0);
			Time = BitConverter.ToUInt32(data, 4);
			Calls = BitConverter.ToUInt32(data, 8);
		}
	}
}
