/*
 * Holds a task's basic state, either decoded from an 11-byte record or filled in by
 * TaskInfoEx.GetTaskInfo.
 */
using System;

namespace ObvaVex.Communication.CommMasterTypes
{
	public struct TaskInfo
	{
		public int Id;
		public String Name;
		public uint AddressReturnStack;
		public int Status;
		public bool StopPending;
		public bool Unbreakable;
		public bool ExcludeFromProfiler;
		public bool ExcludeFromCoverage;
		public int ErrorCode;
		public ushort LiveCounter;
		public DateTime LastLiveCounterChange;

		public const int TaskInfoSize = 11;


		public TaskInfo(int Id, byte[] data)
		{
			// Only an exact 11-byte record (1 + 4 + 4 + 2) is decoded; any other length gives an
			// all-zero task with Id 0, dropping the caller's Id. Name and AddressReturnStack are
			// always empty or 0 here.
			if (data.Length == TaskInfoSize)
			{
				int Counter = 0;
				this.Id = Id;
				Name = "";
				AddressReturnStack = 0;
				Status = data[Counter]; Counter += 1;
				// Bits 0 to 3 of this word map to StopPending, Unbreakable, ExcludeFromProfiler
				// and ExcludeFromCoverage, so 0x5 sets StopPending and ExcludeFromProfiler.
				uint tempUint = BitConverter.ToUInt32(data, Counter); Counter += 4;
				StopPending = (tempUint & 1u) != 0;
				Unbreakable = (tempUint & 2u) != 0;
				ExcludeFromProfiler = (tempUint & 4u) != 0;
				ExcludeFromCoverage = (tempUint & 8u) != 0;
				ErrorCode = BitConverter.ToInt32(data, Counter); Counter += 4;
				LiveCounter = BitConverter.ToUInt16(data, Counter); Counter += 2;
			}
			else
			{
				this.Id = 0;
				Name = "";
				AddressReturnStack = 0;
				Status = 0;
				StopPending = false;
				Unbreakable = false;
				ExcludeFromProfiler = false;
				ExcludeFromCoverage = false;
				ErrorCode = 0;
				LiveCounter = 0;
			}
			// Stamped with the local time in both branches.
			LastLiveCounterChange = DateTime.Now;
		}
	}
}
