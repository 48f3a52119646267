/*
 * Builds the control-check request, which writes no bytes beyond those BuildFrame sets.
 */
namespace ObvaVex.Commissioning.Mobile.Modbus
{
	public class ControlCheckRequest : BootLoaderMessage
	{
		public ControlCheckRequest()
		{
			BuildFrame(2, 7);
		}
	}
}
