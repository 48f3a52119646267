using System;

namespace ObvaVex.Communication.CommMasterTypes
{
	public struct TaskMonitorInfo
	{
		public uint MinExecutionTime;                    //!< Minimum execution time in µsec
		public uint CurrentExecutionTime;				//!< Last execution time in µsec
		public uint MaxExecutionTime;					//!< Maximum execution time in µsec
		public uint MinCyclicTime;						//!< Minimum time interval between task start in µsec
		public uint CurrentCyclicTime;					//!< Last time interval between task start in µsec
		public uint MaxCyclicTime;						//!< Maximum time interval between task start in µsec
		public uint TaskLoadCounter;						//!< incremented each cycle by this amount; reset if overflow is about to occur

		public const int TaskMonitorInfoSize = 28;


		public TaskMonitorInfo(byte[] data)
		{
			int Counter = 0;
			MinExecutionTime = BitConverter.ToUInt32(data, Counter); Counter += 4;
			CurrentExecutionTime = BitConverter.ToUInt32(data, Counter); Counter += 4;
			MaxExecutionTime = BitConverter.ToUInt32(data, Counter); Counter += 4;
			MinCyclicTime = BitConverter.ToUInt32(data, Counter); Counter += 4;
			CurrentCyclicTime = BitConverter.ToUInt32(data, Counter); Counter += 4;
			MaxCyclicTime = BitConverter.ToUInt32(data, Counter); Counter += 4;
			TaskLoadCounter = BitConverter.ToUInt32(data, Counter); Counter += 4;
		}
	}
}
