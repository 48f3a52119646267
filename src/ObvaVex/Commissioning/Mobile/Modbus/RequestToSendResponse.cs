/*
 * Parses the reply's 32-bit Time from indices 3-6; the last of these is the same value as
 * responseLength 6.
 */
using System;
namespace ObvaVex.Commissioning.Mobile.Modbus
{
 
    public class RequestToSendResponse : BootLoaderMessage
    {
        public UInt32 Time { get; set; }

        public RequestToSendResponse()
        {
            this.responseLength = 6;
        }

        protected override void FillResponse()
        {
            base.FillResponse();
            this.Time = BigEndianBytesConverter.ToUInt32(MessageFrame, 3);
        }
    }
}
