/*
 * Pairs a breakpoint Id with its configuration and condition bytes, and serializes them into one
 * byte array: a fixed 24-byte header followed by the condition bytes.
 */
using System;

namespace ObvaVex.Communication.CommMasterTypes
{
	public struct BreakPointInfo
	{
		public UInt16 Id;
		public BreakPointConfig Config;
		public Byte[] Condition;


		public byte[] GetBytes()
		{
			// The header writes sum to 24 bytes (2+2+4+2+4+4+4+2), and the condition fills the
			// tail, so a ConditionLength of 3 gives a 27-byte array.
			byte[] tmp = new byte[24 + (int)Config.ConditionLength];
			int Counter = 0;
			Buffer.BlockCopy(BitConverter.GetBytes(Id), 0, tmp, Counter, 2); Counter += 2;
			Buffer.BlockCopy(BitConverter.GetBytes(Config.PouId), 0, tmp, Counter, 2); Counter += 2;
			Buffer.BlockCopy(BitConverter.GetBytes(Config.Offset), 0, tmp, Counter, 4); Counter += 4;
			Buffer.BlockCopy(BitConverter.GetBytes(Config.Condition), 0, tmp, Counter, 2); Counter += 2;
			Buffer.BlockCopy(BitConverter.GetBytes(Config.Hit), 0, tmp, Counter, 4); Counter += 4;
			Buffer.BlockCopy(BitConverter.GetBytes(Config.TaskId), 0, tmp, Counter, 4); Counter += 4;
			Buffer.BlockCopy(BitConverter.GetBytes(Config.InstanceId), 0, tmp, Counter, 4); Counter += 4;
			Buffer.BlockCopy(BitConverter.GetBytes(Config.ConditionLength), 0, tmp, Counter, 2); Counter += 2;
			// Condition must hold at least ConditionLength bytes, or BlockCopy throws.
			Buffer.BlockCopy(Condition, 0, tmp, Counter, (int)Config.ConditionLength);
			return tmp;
		}
	}
}
