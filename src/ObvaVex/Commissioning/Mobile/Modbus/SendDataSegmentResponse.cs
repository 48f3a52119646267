/*
 * Parses the data-segment acknowledgement: start address at indices 3-6, count byte at 7 and a
 * 32-bit Time at 8-11.
 */
namespace ObvaVex.Commissioning.Mobile.Modbus
{
	public class SendDataSegmentResponse : BootLoaderMessage
	{
		public uint Time
		{
			get;
			private set;
		}

		public uint StartingAddress
		{
			get;
			private set;
		}

		public ushort NOfByte
		{
			get;
			private set;
		}
        public SendDataSegmentResponse()
        {
            responseLength = 11;
        }


        protected override void FillResponse()
		{
			base.FillResponse();
			// Exactly 12 bytes, indices 0-11, are required; any other length raises WrongFrameExp.
			if (this.MessageFrame.Length != 12)
			{
				throw WrongFrameExp;
			}
			this.StartingAddress = BigEndianBytesConverter.ToUInt32(this.MessageFrame, 3);
			this.NOfByte = this.MessageFrame[7];
			this.Time = BigEndianBytesConverter.ToUInt32(this.MessageFrame, 8);
		}
	}
}
