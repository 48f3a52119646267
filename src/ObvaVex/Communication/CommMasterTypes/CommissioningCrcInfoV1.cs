/*
 * Parses the 16-byte, four-CRC commissioning record, which has no flag word, in the order
 * Profiles, BinConfigs, TextConfigs, Descriptions.
 */
using System;
namespace ObvaVex.Communication.CommMasterTypes
{
	public struct CommissioningCrcInfoV1
	{
		public uint ProfilesCrc;
		public uint BinConfigsCrc;
		public uint TextConfigsCrc;
		public uint DescriptionsCrc;

		public const int CommissioningCrcInfoV1Size = 16;


		public CommissioningCrcInfoV1(byte[] data)
		{
			// Short input yields all-zero CRCs instead of throwing.
			if (data.Length < CommissioningCrcInfoV1Size)
				data = new byte[CommissioningCrcInfoV1Size];

			int Counter = 0;
			ProfilesCrc = BitConverter.ToUInt32(data, Counter); Counter += 4;
			BinConfigsCrc = BitConverter.ToUInt32(data, Counter); Counter += 4;
			TextConfigsCrc = BitConverter.ToUInt32(data, Counter); Counter += 4;
			DescriptionsCrc = BitConverter.ToUInt32(data, Counter); Counter += 4;
		}
	}
}
