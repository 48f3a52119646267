using System;
namespace ObvaVex.Commissioning.Mobile.Modbus
{
    public class ConfigurationOfProtocolRequest : BootLoaderMessage
    {
        protected UInt16 newBaud;
        protected byte newDataLength;
        protected byte newParity;
        protected byte newNStopBit;

        public UInt16 NewBaud { get { return newBaud; } }
        public byte NewDataLength { get { return newDataLength; } }
        public byte NewParity { get { return newParity; } }
        public byte NewNStopBit { get { return newNStopBit; } }

        public ConfigurationOfProtocolRequest()
        {
        }
    }
}
