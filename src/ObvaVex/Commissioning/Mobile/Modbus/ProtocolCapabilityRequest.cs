/*
 * Builds the capability query, which writes no bytes beyond those BuildFrame sets.
 */
namespace ObvaVex.Commissioning.Mobile.Modbus
{
	public class ProtocolCapabilityRequest : BootLoaderMessage
	{
		public ProtocolCapabilityRequest()
		{
			this.BuildFrame(2, 3);
		}
	}
}
