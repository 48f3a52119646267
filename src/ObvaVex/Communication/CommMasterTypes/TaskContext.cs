/*
 * Parses a 24-byte task context. It holds four 4-byte pointers (program counter, local, member,
 * static), then four 2-byte values: the current POU id and its total, input and output slot
 * counts.
 */
using System;

namespace ObvaVex.Communication.CommMasterTypes
{
	//! Task dynamic configuration (not to be used by host)
	/******************************************************************************/
	public struct TaskContext
	{
		public uint PProgramCounter;
		public uint PLocalPointer;
		public uint PMemberPointer;
		public uint PStaticPointer;
		public UInt16 CurrentPouId;
		public UInt16 PouTotalSlots;
		public UInt16 PouInputSlots;
		public UInt16 PouOutputSlots;

		public const int TaskContextSize = 24;


		/// <summary>
		/// There is no length check here: data needs at least 24 bytes, and TaskInfoEx passes an
		/// exact 24-byte slice. Fields are read at offsets 0, 4, 8 and 12, then 16, 18, 20 and 22.
		/// </summary>
		public TaskContext(byte[] data)
		{
			int Counter = 0;
			PProgramCounter = BitConverter.ToUInt32(data, Counter); Counter += 4;
			PLocalPointer = BitConverter.ToUInt32(data, Counter); Counter += 4;
			PMemberPointer = BitConverter.ToUInt32(data, Counter); Counter += 4;
			PStaticPointer = BitConverter.ToUInt32(data, Counter); Counter += 4;
			CurrentPouId = BitConverter.ToUInt16(data, Counter); Counter += 2;
			PouTotalSlots = BitConverter.ToUInt16(data, Counter); Counter += 2;
			PouInputSlots = BitConverter.ToUInt16(data, Counter); Counter += 2;
			PouOutputSlots = BitConverter.ToUInt16(data, Counter); Counter += 2;
		}
	}
}
