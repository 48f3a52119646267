/*
 * Builds a request that writes no bytes beyond those BuildFrame sets.
 */
namespace ObvaVex.Commissioning.Mobile.Modbus
{
 
    public class RemainInBootloadRequest : BootLoaderMessage
    {
        public RemainInBootloadRequest()
        {
            this.BuildFrame(2, 0);
        }
    }
}
