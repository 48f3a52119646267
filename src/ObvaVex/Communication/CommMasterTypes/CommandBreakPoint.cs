/*
 * Holds a breakpoint location (PouId and Offset) with an enabled flag and a hit counter; the two
 * constructors differ in the state they start from.
 */
using System;

namespace ObvaVex.Communication.CommMasterTypes
{
	//! Defines a breakpoint
	/******************************************************************************/
	public struct CommandBreakPoint
	{
		public bool Enabled;
		public UInt16 PouId;
		public uint Offset;
		public uint HitCounter;

		//! Constructor
		/******************************************************************************/
		public CommandBreakPoint(UInt16 pouId, uint offset)
		{
			PouId = pouId;
			Offset = offset;
			HitCounter = 0;
			Enabled = true;
		}


		//! Constructor
		/******************************************************************************/
		public CommandBreakPoint(UInt16 pouId, uint offset, uint hitCounter)
		{
			PouId = pouId;
			Offset = offset;
			HitCounter = hitCounter;
			// Unlike the two-argument constructor, this one leaves the breakpoint disabled and
			// keeps the supplied hit counter.
			Enabled = false;
		}
	}
}
