/*
 * Reads a signature reply: a byte count at index 3, then that many bytes from index 4, stored
 * reversed. A frame too short for the count makes Array.Copy throw.
 */
using System;
using System.Linq;
namespace ObvaVex.Commissioning.Mobile.Modbus
{
 
	public class SignatureIDResponse : BootLoaderMessage
	{
		byte nByte;
		byte[] signature;
		public byte NByte { get { return nByte; } }
		public byte[] Signature { get { return signature; } }

        public SignatureIDResponse()
        {
        }

        protected override void FillResponse()
		{
			base.FillResponse();
			nByte = MessageFrame[3];
			signature = new byte[nByte];
			Array.Copy(MessageFrame, 4, signature, 0, nByte);
			signature = signature.Reverse().ToArray();
		}
    }
}
