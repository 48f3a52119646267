/*
 * Returns the contents of a named resource as a byte array.
 */
namespace ObvaVex.Commissioning.Mobile.Services.Contracts
{
    public interface IResourceStreamer
    {
        byte[] GetResourceBuffer(string resName);
    }
}
