using System;
using System.Text;

namespace ObvaVex.Communication.CommMasterTypes
{
	//! task static configuration
	/******************************************************************************/
	public struct TaskConfig
	{
		public ushort Flags;							//!< task specific configuration flags
		public byte Priority;							//!< task priority ranging from 0 (low) to 99 (high)
		public byte WatchDogSense;						//!< sensitivity 0:off, 1:high, 2:normal, 3:low
		public uint WatchDogTime;                        //!< watch-dog timeout in nanoseconds
		public ushort MaxWriteRegion;					//!< maximum amount of write-differences per cycle
		public ushort MaxReadRegion;						//!< maximum amount of read-differences per cycle
		public uint Param1;								//!< expected execution time in us
		public uint Param2;								//!< cycle time in ns for cyclic tasks
		public string Name;                       //!< task name zero terminated
		public ushort PouId;								//!< Id of the PouDescriptor of the Entry Program (if task is resumed, this parameter is 0)
		public ushort RetStackDepth;						//!< Depth of the task specific return stack
		public uint EvalStackDepth;						//!< Depth of the task specific evaluation stack

		public const int TaskConfigSize = 60;


		public TaskConfig(byte[] data)
		{
			int Counter = 0;
			Flags = BitConverter.ToUInt16(data, Counter); Counter += 2;
			Priority = data[Counter]; Counter++;
			WatchDogSense = data[Counter]; Counter++;
			WatchDogTime = BitConverter.ToUInt32(data, Counter); Counter += 4;
			MaxWriteRegion = BitConverter.ToUInt16(data, Counter); Counter += 2;
			MaxReadRegion = BitConverter.ToUInt16(data, Counter); Counter += 2;
			Param1 = BitConverter.ToUInt32(data, Counter); Counter += 4;
			Param2 = BitConverter.ToUInt32(data, Counter); Counter += 4;
            Name = Encoding.ASCII.GetString(data, Counter, 32).Trim('\0'); Counter += 0x20;
			PouId = BitConverter.ToUInt16(data, Counter); Counter += 2;
			RetStackDepth = BitConverter.ToUInt16(data, Counter); Counter += 2;
			EvalStackDepth = BitConverter.ToUInt32(data, Counter); Counter += 4;
		}
	}
}
