/*
 * Reads the control-check reply, taking a time value from frame indices 3-4.
 */
namespace ObvaVex.Commissioning.Mobile.Modbus
{
    public class ControlCheckResponse : BootLoaderMessage
    {
        private uint time;
        public uint Time { get { return this.time; } }
        public ControlCheckResponse()
        {
            this.responseLength = 6;
        }

        protected override void FillResponse()
        {
            base.FillResponse();
             // Only two bytes are read, so Time never exceeds 65535 even though it is a uint.
             time = BigEndianBytesConverter.ToUInt16(MessageFrame, 3);
        }
    }
}
