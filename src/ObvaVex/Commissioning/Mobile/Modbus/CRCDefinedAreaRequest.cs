/*
 * Builds a bootloader request whose only payload byte, at index 3, is the given CRCAreaType.
 */
namespace ObvaVex.Commissioning.Mobile.Modbus
{
 
	public class CRCDefinedAreaRequest : BootLoaderMessage
	{
		public CRCDefinedAreaRequest(CRCAreaType type)
		{
			this.BuildFrame(3, 5);
			this.MessageFrame[3] = (byte)type;
		}
	}
}
