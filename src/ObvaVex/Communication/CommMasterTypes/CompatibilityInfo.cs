/*
 * Describes compatibility in an 8-byte layout: a major and a minor version of 2 bytes each, a flag
 * byte, a spare byte and a spare word. It is either parsed from a response or built from values,
 * with the spare fields set to zero.
 */
namespace ObvaVex.Communication.CommMasterTypes
{
	public struct CompatibilityInfo
	{
		[System.Flags]
		public enum CompatibilityFlags : byte { Cpu64bit = 0x01 } ;
		public const int CompatibilityInfoSize = 8;
		public ushort MajorCompatibilityVersion;
		public ushort MinorCompatibilityVersion;
		public CompatibilityFlags Flags;
		public byte ExtraByteOrFlagsForFutureUse;
		public ushort ExtraWordForFutureUse;

		/// <summary>
		/// There is no length check here: response needs at least 8 bytes from index 0, or
		/// BitConverter throws.
		/// </summary>
		public CompatibilityInfo(byte[] response)
		{
			int Counter = 0;
			MajorCompatibilityVersion = System.BitConverter.ToUInt16(response, Counter); Counter += 2;
			MinorCompatibilityVersion = System.BitConverter.ToUInt16(response, Counter); Counter += 2;
			// Cpu64bit is bit 0; the other bits of this byte are kept but have no name.
			Flags = (CompatibilityFlags)response[Counter]; Counter++;
			ExtraByteOrFlagsForFutureUse = response[Counter]; Counter++;
			ExtraWordForFutureUse = System.BitConverter.ToUInt16(response, Counter); Counter += 2;
		}

		public CompatibilityInfo(ushort majorCompatibilityVersion, ushort minorCompatibilityVersion, CompatibilityFlags flags)
		{
			MajorCompatibilityVersion = majorCompatibilityVersion;
			MinorCompatibilityVersion = minorCompatibilityVersion;
			Flags = flags;
			ExtraByteOrFlagsForFutureUse = 0;
			ExtraWordForFutureUse = 0;
		}
	}
}
