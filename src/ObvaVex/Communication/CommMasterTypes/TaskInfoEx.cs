using System;

namespace ObvaVex.Communication.CommMasterTypes
{
	public struct TaskInfoEx
	{
		public int Id;
		public TaskConfig Config;
		public TaskContext Context;
		public uint EvalStackPointer;
		public uint RetStackPointer;
		public int EvalLevel;
		public int RetLevel;
		public uint EntryPointPointer;                   //!< pointer to the entry point of the task
		public TaskStatus Status;
		public byte Dummy;
		public RuntimeFlags RuntimeFlags;
		public uint ErrorCode;
		public int StepOverLevel;
		public UInt16 TaskId;                            //!< task session number 
		public uint GotCursorCode;                       //!< shows "Step out" code
		public UInt16 LiveCounter;                       //!< required for host to detect debug mode is alive
		public uint MinExecutionTime;                    //!< Minimum execution time in µsec
		public uint MaxExecutionTime;                    //!< Maximum execution time in µsec
		public uint LastExecutionTime;                   //!< Last execution time in µsec
		public uint MinCycleTime;                        //!< Minimum time interval between task start in µsec
		public uint MaxCycleTime;                        //!< Maximum time interval between task start in µsec
		public uint LastCycleTime;                       //!< Last time interval between task start in µsec
		public uint SegmentsPointer;                     //!< Points to pou segements
		public uint OutputMirrorPointer;
		public uint TaskEventManagerPointer;             //!< points to event manager of named task queues or NULL
		public uint ThreadInfoPointer;                   //!< points to platform specific thread handling object or NULL (internal use only; do not access)
		public uint TaskLoadCounter;                     //!< incremented each cycle by this amount; reset if overflow is about to occur
		public DateTime LastLiveCounterChange;           //!< updated on the host (PC) side            

		public const int TaskInfoSize = 0xAA;			//170


		public TaskInfoEx(int Id, byte[] data)
		{
			this.Id = Id;

			int Counter = 0;
			byte[] tmp = new byte[TaskConfig.TaskConfigSize];
			Buffer.BlockCopy(data, Counter, tmp, 0, TaskConfig.TaskConfigSize);
			Config = new TaskConfig(tmp); Counter += TaskConfig.TaskConfigSize;

			tmp = new byte[TaskContext.TaskContextSize];
			Buffer.BlockCopy(data, Counter, tmp, 0, TaskContext.TaskContextSize);
			Context = new TaskContext(tmp); Counter += TaskContext.TaskContextSize;

			EvalStackPointer = BitConverter.ToUInt32(data, Counter); Counter += 4;
			RetStackPointer = BitConverter.ToUInt32(data, Counter); Counter += 4;
			EvalLevel = BitConverter.ToInt32(data, Counter); Counter += 4;
			RetLevel = BitConverter.ToInt32(data, Counter); Counter += 4;
			EntryPointPointer = BitConverter.ToUInt32(data, Counter); Counter += 4;
			Status = (TaskStatus)data[Counter]; Counter++;
			Dummy = data[Counter]; Counter++;
			RuntimeFlags = (RuntimeFlags)BitConverter.ToUInt32(data, Counter); Counter += 4;
			ErrorCode = BitConverter.ToUInt32(data, Counter); Counter += 4;
			StepOverLevel = BitConverter.ToInt32(data, Counter); Counter += 4;
			TaskId = BitConverter.ToUInt16(data, Counter); Counter += 2;
			GotCursorCode = BitConverter.ToUInt32(data, Counter); Counter += 4;
			LiveCounter = BitConverter.ToUInt16(data, Counter); Counter += 2;
			MinExecutionTime = BitConverter.ToUInt32(data, Counter); Counter += 4;
			MaxExecutionTime = BitConverter.ToUInt32(data, Counter); Counter += 4;
			LastExecutionTime = BitConverter.ToUInt32(data, Counter); Counter += 4;
			MinCycleTime = BitConverter.ToUInt32(data, Counter); Counter += 4;
			MaxCycleTime = BitConverter.ToUInt32(data, Counter); Counter += 4;
			LastCycleTime = BitConverter.ToUInt32(data, Counter); Counter += 4;
			SegmentsPointer = BitConverter.ToUInt32(data, Counter); Counter += 4;
			OutputMirrorPointer = BitConverter.ToUInt32(data, Counter); Counter += 4;
			TaskEventManagerPointer = BitConverter.ToUInt32(data, Counter); Counter += 4;
			ThreadInfoPointer = BitConverter.ToUInt32(data, Counter); Counter += 4;
			TaskLoadCounter = BitConverter.ToUInt32(data, Counter); Counter += 4;

			LastLiveCounterChange = DateTime.Now;
		}


		//! gets a value type task with only basic information
		//! (e.g. ID, Name, Status, ...)
		/******************************************************************************/
		public TaskInfo GetTaskInfo()
		{
			return new TaskInfo
			{
				Id = Id,
				Name = Config.Name,
				AddressReturnStack = RetStackPointer,
				Status = (byte)Status,
				StopPending = (RuntimeFlags & RuntimeFlags.StopPending) != 0,
				Unbreakable = (RuntimeFlags & RuntimeFlags.NoBreak) != 0,
				ExcludeFromProfiler = (RuntimeFlags & RuntimeFlags.NoProfiler) != 0,
				ExcludeFromCoverage = (RuntimeFlags & RuntimeFlags.NoCoverage) != 0,
				ErrorCode = (int)ErrorCode,
				LiveCounter = LiveCounter,
				LastLiveCounterChange = DateTime.Now
			};
		}


		//! gets a value type task with only monitoring information 
		//! (e.g. min, max, last execution times)
		/******************************************************************************/
		public TaskMonitorInfo GetTaskMonitorInfo()
		{
			return new TaskMonitorInfo()
			{
				MinExecutionTime = MinExecutionTime,
				CurrentExecutionTime = LastExecutionTime,
				MaxExecutionTime = MaxExecutionTime,
				MinCyclicTime = MinCycleTime,
				CurrentCyclicTime = LastCycleTime,
				MaxCyclicTime = MaxCycleTime,
				TaskLoadCounter = TaskLoadCounter
			};
		}
	}
}
