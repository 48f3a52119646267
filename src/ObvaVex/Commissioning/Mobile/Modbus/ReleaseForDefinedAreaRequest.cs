/*
 * Builds a request naming a 16-bit area at indices 3-4. The parameterless constructor builds no
 * frame, so ReleaseForDefinedAreaResponse can reuse the protected area field.
 */
using System;
namespace ObvaVex.Commissioning.Mobile.Modbus
{
 
	public class ReleaseForDefinedAreaRequest : BootLoaderMessage
	{
        protected UInt16 area;

        public UInt16 Area { get { return area; } }

        public ReleaseForDefinedAreaRequest()
        {
        }


        public ReleaseForDefinedAreaRequest(UInt16 area)
		{
			this.BuildFrame(4, 11);
            this.area = area;
			this.MessageFrame[3] = BigEndianBytesConverter.GetBytes(area)[0];
			this.MessageFrame[4] = BigEndianBytesConverter.GetBytes(area)[1];
		}
	}
}
