/*
 * Reads a 4-byte snapshot number from the start of a response.
 */
namespace ObvaVex.Communication.CommMasterTypes
{
	public struct SnapshotInfo
	{
		public uint SnapshotNumber;
		public const int SnapshotInfoSize = 4;

		public SnapshotInfo(byte[] response)
		{
			SnapshotNumber = System.BitConverter.ToUInt32(response, 0);
		}
	}
}
