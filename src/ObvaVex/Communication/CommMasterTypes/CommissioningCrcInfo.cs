/*
 * Carries the commissioning CRCs and a flag word that marks which of them are present, and
 * converts between this 22-byte layout and bytes. It can be parsed from raw bytes, or built from
 * the 16-byte CommissioningCrcInfoV1, whose four CRCs it copies while deriving the flags from
 * which CRCs are nonzero. GetBytes writes fields in the same order the byte constructor reads
 * them, so the two round-trip.
 */
using System;

namespace ObvaVex.Communication.CommMasterTypes
{
	public struct CommissioningCrcInfo
	{
		/// <summary>
		/// The aliases share values with the primary names, so a set bit reads as either name.
		/// </summary>
		[Flags]
		public enum CrcTypes : UInt16 
		{
			Profiles = 0x0001,
			BinConfigs = 0x0002,
			TextConfigs = 0x0004,
			Descriptions = 0x0008,
			Stc = 0x0010,

			// Other names of the CRCs above
			BinaryParameters = BinConfigs,
			TextParameters = TextConfigs,
			Liveview = Stc,
		}

		public CrcTypes Status;
		public uint ProfilesCrc;
		public uint BinConfigsCrc;
		public uint TextConfigsCrc;
		public uint DescriptionsCrc;
		public uint StcGeometry;

		public const int CommissioningCrcInfoSize = 22;


		public CommissioningCrcInfo(byte[] data)
		{
			// Input shorter than 22 bytes is replaced by zeros, so every CRC becomes 0 and Status
			// has no flags, instead of an exception.
			if (data.Length < CommissioningCrcInfoSize)
				data = new byte[CommissioningCrcInfoSize];

			int Counter = 0;
			Status = (CrcTypes)BitConverter.ToUInt16(data, Counter); Counter += 2;
			ProfilesCrc = BitConverter.ToUInt32(data, Counter); Counter += 4;
			BinConfigsCrc = BitConverter.ToUInt32(data, Counter); Counter += 4;
			TextConfigsCrc = BitConverter.ToUInt32(data, Counter); Counter += 4;
			DescriptionsCrc = BitConverter.ToUInt32(data, Counter); Counter += 4;
			StcGeometry = BitConverter.ToUInt32(data, Counter); Counter += 4;
		}


		public CommissioningCrcInfo(CommissioningCrcInfoV1 oldInfo)
		{
			ProfilesCrc = oldInfo.ProfilesCrc;
			BinConfigsCrc = oldInfo.BinConfigsCrc;
			TextConfigsCrc = oldInfo.TextConfigsCrc;
			DescriptionsCrc = oldInfo.DescriptionsCrc;
			// The V1 record has no STC value, so it is zeroed and its flag stays clear.
			StcGeometry = 0;

			Status = 0;
			// A CRC of 0 counts as absent; for example, ProfilesCrc 0x1234 with the rest 0 gives a
			// Status of Profiles only.
			Status |= (ProfilesCrc != 0) ? CrcTypes.Profiles : 0;
			Status |= (BinConfigsCrc != 0) ? CrcTypes.BinConfigs : 0;
			Status |= (TextConfigsCrc != 0) ? CrcTypes.TextConfigs : 0;
			Status |= (DescriptionsCrc != 0) ? CrcTypes.Descriptions : 0;
		}


		public byte[] GetBytes()
		{
			byte[] tmp = new byte[CommissioningCrcInfoSize];
			int Counter = 0;
			Buffer.BlockCopy(BitConverter.GetBytes((ushort)Status), 0, tmp, Counter, 2); Counter += 2;
			Buffer.BlockCopy(BitConverter.GetBytes(ProfilesCrc), 0, tmp, Counter, 4); Counter += 4;
			Buffer.BlockCopy(BitConverter.GetBytes(BinConfigsCrc), 0, tmp, Counter, 4); Counter += 4;
			Buffer.BlockCopy(BitConverter.GetBytes(TextConfigsCrc), 0, tmp, Counter, 4); Counter += 4;
			Buffer.BlockCopy(BitConverter.GetBytes(DescriptionsCrc), 0, tmp, Counter, 4); Counter += 4;
			Buffer.BlockCopy(BitConverter.GetBytes(StcGeometry), 0, tmp, Counter, 4); Counter += 4;

			return tmp;
		}
	}
}
