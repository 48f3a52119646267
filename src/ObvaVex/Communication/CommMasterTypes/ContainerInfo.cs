/*
 * Parses an 8-byte record holding a container's size and CRC, and formats both for display.
 */
using System;

namespace ObvaVex.Communication.CommMasterTypes
{
	public struct ContainerInfo
	{
		public uint Size;
		public uint Crc;

		public const int ContainerInfoSize = 8;

		public string SizeProperty
		{
			get
			{
				// A Size of 0 shows N/A in both properties; a Size of 2048 shows "2048 Bytes (2
				// KiB)", with KiB rounded down.
				if (Size <= 0)
					return "N/A";
				return string.Format("{0} Bytes ({1} KiB)", Size, Size / 1024);
			}
		}


		public string CrcProperty
		{
			get
			{
				if (Size <= 0)
					return "N/A";
				return "0x" + Crc.ToString("X8");
			}
		}


		public ContainerInfo(byte[] data)
		{
			// Short input is replaced by zeros, which then displays as N/A.
			if (data.Length < ContainerInfoSize)
				data = new byte[ContainerInfoSize];

			int Counter = 0;
			Size = BitConverter.ToUInt32(data, Counter); Counter += 4;
			Crc = BitConverter.ToUInt32(data, Counter); Counter += 4;
		}
	}
}
