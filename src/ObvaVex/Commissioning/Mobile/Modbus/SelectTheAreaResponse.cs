/*
 * Reads the area back from indices 3-4 of the reply into the inherited Area, so it can be compared
 * with the request's value.
 */
namespace ObvaVex.Commissioning.Mobile.Modbus
{
    public class SelectTheAreaResponse : SelectTheAreaRequest
    {
   
        public SelectTheAreaResponse()
        {
            this.responseLength = 4;
        }

        protected override void FillResponse()
        {
            base.FillResponse();
            this.area = BigEndianBytesConverter.ToUInt16(MessageFrame, 3);
        }
    }
}
