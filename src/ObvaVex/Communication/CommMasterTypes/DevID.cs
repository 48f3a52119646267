/*
 * Parses a 14-byte device identity: family, model and size words, followed by an 8-byte ID.
 */
namespace ObvaVex.Communication.CommMasterTypes
{
	public struct DevID
	{
		public const int DeviceFamilySimulator = 0;
		public const int DeviceModelSimulator = 1;
		public const int DeviceSizeGeneric = 0;
		public const int DevIDSize = 14;

		public ushort DevFamilyId;
		public ushort DevModelId;
		public ushort DevSize;
		public ulong ID;

		/// <summary>
		/// There is no length check here: raw needs at least 14 bytes.
		/// </summary>
		public DevID(byte[] raw)
		{
			// get devFamilyId and devModelId
			int Counter = 0;
			DevFamilyId = System.BitConverter.ToUInt16(raw, Counter); Counter += 2;
			DevModelId = System.BitConverter.ToUInt16(raw, Counter); Counter += 2;
			ushort devSize = System.BitConverter.ToUInt16(raw, Counter);
            // The simulator family (0) always reports size 0 (generic), whatever the raw size word
            // holds.
            DevSize = (DevFamilyId == DeviceFamilySimulator) ? (ushort)DeviceSizeGeneric : devSize;
			Counter += 2;
			ID = System.BitConverter.ToUInt64(raw, Counter); Counter += 8;
		}
	}
}
