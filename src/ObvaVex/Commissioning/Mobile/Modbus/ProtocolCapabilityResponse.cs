/*
 * Parses the capability reply into read-only properties: a 16-bit baud rate at indices 3-4, single
 * bytes for data length, parity and reboot flag at 5-7, and a 16-bit maximum receive size at 8-9.
 */
namespace ObvaVex.Commissioning.Mobile.Modbus
{
 
	public class ProtocolCapabilityResponse : BootLoaderMessage
	{
			public ushort Baudrate
			{
				get;
				private set;
			}

			public byte NewDataLength
			{
				get;
				private set;
			}

			public byte NewParity
			{
				get;
				private set;
			}

			public byte RebootAtTheEnd
			{
				get;
				private set;
			}

			public ushort MaxNByteInRX
			{
				get;
				private set;
			}
        public ProtocolCapabilityResponse()
        {
            // Matches index 9, the last byte FillResponse reads.
            this.responseLength = 9;
        }

        protected override void FillResponse()
        {
            base.FillResponse();
            this.Baudrate = BigEndianBytesConverter.ToUInt16(this.MessageFrame, 3);
            this.NewDataLength = this.MessageFrame[5];
            this.NewParity = this.MessageFrame[6];
            this.RebootAtTheEnd = this.MessageFrame[7];
            this.MaxNByteInRX = BigEndianBytesConverter.ToUInt16(this.MessageFrame, 8);
        }
    }
}
