/*
 * Builds a request that writes no bytes beyond those BuildFrame sets.
 */
namespace ObvaVex.Commissioning.Mobile.Modbus
{
 
    public class RequestToSendRequest : BootLoaderMessage
    {
        public RequestToSendRequest()
        {
            BuildFrame(2, 4);
        }
    }
}
