/*
 * Parses a list of segment base addresses into one field per segment. Each entry is a 2-byte
 * segment number followed by a 4-byte address, and any segment missing from the list keeps address
 * 0.
 */
using System;

namespace ObvaVex.Communication.CommMasterTypes
{
	public struct MemoryInfo
	{
		private const short InputSegment = 0;
		private const short OutputSegment = 1;
		private const short MemorySegment = 2;
		private const short RetainSegment = 3;
		private const short GlobalSegment = 4;
		private const short ConstantSegment = 5;

		public const int NumberOfMemorySections = 6;
		public const int MemoryInfoSize = 20;

		public uint InputAddress;
		public uint OutputAddress;
		public uint MemoryAddress;
		public uint RetainAddress;
		public uint GlobalAddress;
		public uint ConstantAddress;

		public MemoryInfo(byte[] data)
		{

			// A struct constructor must assign every field, and these zeros also stand for
			// segments absent from the data.
			InputAddress = 0;
			OutputAddress = 0;
			MemoryAddress = 0;
			RetainAddress = 0;
			GlobalAddress = 0;
			ConstantAddress = 0;

			// Trailing bytes that don't fill a 6-byte entry are ignored: 20 bytes give three
			// entries, and 2 bytes are dropped.
			for (int i = 0; i < data.Length / 6; i++)
			{
				short segment = BitConverter.ToInt16(data, i * 6);
				uint value = BitConverter.ToUInt32(data, i * 6 + 2);
				switch (segment)
				{
					case InputSegment:
						InputAddress = value;
						break;
					case OutputSegment:
						OutputAddress = value;
						break;
					case MemorySegment:
						MemoryAddress = value;
						break;
					case RetainSegment:
						RetainAddress = value;
						break;
					case GlobalSegment:
						GlobalAddress = value;
						break;
					case ConstantSegment:
						ConstantAddress = value;
						break;
					// Unknown segment numbers are skipped, and a repeated segment keeps the last
					// address read.
					default:
						break;
				}
			}
		}
	}
}
