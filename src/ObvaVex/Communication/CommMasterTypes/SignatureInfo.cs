/*
 * Formats a 16-byte signature as 32 uppercase hex digits.
 */
namespace ObvaVex.Communication.CommMasterTypes
{
	public struct SignatureInfo
	{
		public string SignatureString;
		public const int SignatureInfoSize = 16;

		public SignatureInfo(byte[] response)
		{
			// The first three groups are read as integers in host byte order; the last 8 bytes
			// print as stored.
			SignatureString = string.Format("{0:X8}", System.BitConverter.ToUInt32(response, 0));
			SignatureString += string.Format("{0:X4}", System.BitConverter.ToUInt16(response, 4));
			SignatureString += string.Format("{0:X4}", System.BitConverter.ToUInt16(response, 6));
			SignatureString += System.BitConverter.ToString(response, 8, 8).Replace("-", "");
		}
	}
}
