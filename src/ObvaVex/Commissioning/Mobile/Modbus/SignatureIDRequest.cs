/*
 * Builds a request that writes no bytes beyond those BuildFrame sets.
 */
namespace ObvaVex.Commissioning.Mobile.Modbus
{
	public class SignatureIDRequest : BootLoaderMessage
	{
		public SignatureIDRequest()
		{
			BuildFrame(2, 17);
		}
	}
}
