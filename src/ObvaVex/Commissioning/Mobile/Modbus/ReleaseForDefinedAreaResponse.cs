/*
 * Parses the reply as the area at indices 3-4 and a 32-bit release value at 5-8, overwriting the
 * inherited area field. responseLength 8 is the last index read.
 */
using System;
namespace ObvaVex.Commissioning.Mobile.Modbus
{
 
	public class ReleaseForDefinedAreaResponse : ReleaseForDefinedAreaRequest
	{
		protected uint release;
		public UInt32 Release { get { return release; } }

        public ReleaseForDefinedAreaResponse()
        {
            this.responseLength = 8;
        }


        protected override void FillResponse()
        {
            base.FillResponse();
            this.area = BigEndianBytesConverter.ToUInt16(MessageFrame, 3);
            this.release = BigEndianBytesConverter.ToUInt32(MessageFrame, 5);
        }
    }
}
