using System;

namespace ObvaVex.Communication.CommMasterTypes
{
	[Flags]
	public enum RuntimeFlags : uint
	{
		StopPending		= 1U,
		NoBreak			= 2U,
		NoProfiler		= 4U,
		NoCoverage		= 8U,
		Sleep			= 16U,		//	Sleeping when application stopped
		OnLineChanges	= 32U,		//	OnLine changes feature
		Init			= 64U,
        WarmColdStart   = 128U
	}
}
