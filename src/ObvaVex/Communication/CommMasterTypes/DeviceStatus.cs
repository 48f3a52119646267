/*
 * Parses a 6-byte status response into a session ID, a status flag byte, an extra byte and the log
 * length.
 */
using System;

namespace ObvaVex.Communication.CommMasterTypes
{
	public struct DeviceStatus
	{
		/// <summary>
		/// Each flag is one bit of the status byte, so several can be set at once.
		/// </summary>
		[Flags]
		public enum StatusFlag : byte 
		{
			LogAvailable = 0x01,
			OnLineChanged = 0x02,
			ProfilingEnabled = 0x04,
			CodeCoverageEnabled = 0x08,
			BreakPointsPresent = 0x10,
			RestartNeeded = 0x20,
			DisconnectNeed = 0x40,
			DoWarmStart = 0x80
        } ;

		public ushort SessionID;
		public ushort LogLength;
		public StatusFlag DevStatus;
		public byte Extra;        // additional flags for extensions
		
		public const int DeviceStatusSize = 6;


		public DeviceStatus(byte[] response)
		{
			int Counter = 0;
			// Wire order differs from field order: the flag and extra bytes sit at offsets 2 and
			// 3, before LogLength.
			SessionID = BitConverter.ToUInt16(response, Counter); Counter += 2;
			DevStatus = (StatusFlag)response[Counter]; Counter++;
			Extra = response[Counter]; Counter++;
			LogLength = BitConverter.ToUInt16(response, Counter); Counter += 2;
		}
	}
}
