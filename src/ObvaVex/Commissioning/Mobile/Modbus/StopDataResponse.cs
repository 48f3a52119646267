/*
 * The base constructor runs BuildFrame first, and then responseLength is set to 2.
 */
namespace ObvaVex.Commissioning.Mobile.Modbus
{
	public class StopDataResponse : StopDataRequest
	{
		public StopDataResponse()
		{
			base.responseLength = 2;
		}
	}
}
