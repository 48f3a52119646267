/*
 * Builds a request that writes no bytes beyond those BuildFrame sets.
 */
namespace ObvaVex.Commissioning.Mobile.Modbus
{
	public class StopDataRequest : BootLoaderMessage
	{
		public StopDataRequest()
		{
			BuildFrame(2, 15);
		}
	}
}
