/*
 * Parses the reply to a protocol configuration request into the newBaud, newDataLength, newParity
 * and newNStopBit fields it inherits from ConfigurationOfProtocolRequest.
 */
namespace ObvaVex.Commissioning.Mobile.Modbus
{
 
    public class ConfigurationOfProtocolResponse : ConfigurationOfProtocolRequest
    {
        public ConfigurationOfProtocolResponse()
        {
            responseLength = 7;
        }

        protected override void FillResponse()
        {
            base.FillResponse();
            // Baud comes from indices 3-4, then single bytes come from 5-7; index 7 is the same
            // value as responseLength.
            newBaud = BigEndianBytesConverter.ToUInt16(MessageFrame, 3);
            newDataLength = MessageFrame[5];
            newParity = MessageFrame[6];
            newNStopBit = MessageFrame[7];
        }
    }
}
