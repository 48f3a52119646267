/*
 * Converts a 56-byte project record of three GUIDs and two CRCs to and from bytes. The constructor
 * reads all five fields, but GetBytes writes only the GUIDs and leaves the last 8 bytes zero.
 */
using System;

namespace ObvaVex.Communication.CommMasterTypes
{
	//! Project information
	/******************************************************************************/
	public struct ProjectInfo
	{
		public Guid ProjectId;
		public Guid GenerationId;
		public Guid CompilationId;
		public uint BinaryCrc;
		public uint SourcesCrc;
		public const int ProjectInfoSize = 56;


		public ProjectInfo(byte[] data)
		{
			// Short input is replaced by zeros, giving empty GUIDs and zero CRCs.
			if (data.Length < ProjectInfoSize)
				data = new byte[ProjectInfoSize];
			int Counter = 0;
			// One 16-byte buffer is reused for all three GUIDs, which works because Guid, as a
			// value type, keeps its own copy of the bytes.
			byte[] tmp = new byte[16];
			Buffer.BlockCopy(data, Counter, tmp, 0, 16);
			ProjectId = new Guid(tmp);
			Counter += 16;
			Buffer.BlockCopy(data, Counter, tmp, 0, 16);
			GenerationId = new Guid(tmp);
			Counter += 16;
			Buffer.BlockCopy(data, Counter, tmp, 0, 16);
			CompilationId = new Guid(tmp);
			Counter += 16;
			BinaryCrc = BitConverter.ToUInt32(data, Counter); Counter += 4;
			SourcesCrc = BitConverter.ToUInt32(data, Counter); Counter += 4;
		}


		public byte[] GetBytes()
		{
			byte[] tmp = new byte[ProjectInfoSize];
			int Counter = 0;
			// ToByteArray writes the same byte order that the Guid(byte[]) constructor reads, so
			// the GUIDs round-trip.
			Buffer.BlockCopy(ProjectId.ToByteArray(), 0, tmp, Counter, 16);
			Counter += 16;
			Buffer.BlockCopy(GenerationId.ToByteArray(), 0, tmp, Counter, 16);
			Counter += 16;
			Buffer.BlockCopy(CompilationId.ToByteArray(), 0, tmp, Counter, 16);
			Counter += 16;
			// last 8 bytes are free
			return tmp;
		}
	}
}
