/*
 * Parses three 4-byte version numbers (firmware, bootloader, OS) from a 12-byte block, and formats
 * a single version as dotted text.
 */
namespace ObvaVex.Communication.CommMasterTypes
{
	public struct DevVer
	{
		public const int DevVerSize = 12;

		public uint Firmware;
		public uint Bootloader;
		public uint OS;

		public DevVer(byte[] raw)
		{
			int Counter = 0;
			Firmware = System.BitConverter.ToUInt32(raw, Counter); Counter += 4;
			Bootloader = System.BitConverter.ToUInt32(raw, Counter); Counter += 4;
			OS = System.BitConverter.ToUInt32(raw, Counter); Counter += 4;
		}

		public static string Format(uint ver)
		{
			// Splits the number into ten-thousands, thousands and the remainder, so 12345 becomes
			// 1.2.345.
			uint tmp1 = ver / 10000;
			ver -= tmp1 * 10000;
			uint tmp2 = ver / 1000;
			ver -= tmp2 * 1000;
			uint tmp3 = ver;
			return string.Format("{0}.{1}.{2}", tmp1, tmp2, tmp3);
		}
	}
}
