/*
 * Builds a request that writes no bytes beyond those BuildFrame sets.
 */
namespace ObvaVex.Commissioning.Mobile.Modbus
{
 
    public class ResetIDRequest : BootLoaderMessage
    {
        public ResetIDRequest()
        {
            BuildFrame(2, 12);
        }
    }
}
