/*
 * Creates and loads no images: both calls return null, which callers must handle.
 */
namespace ObvaVex.Services
{
    public class DefaultResourceService : IResourceService
    {
        public IImage CreateImage(int width, int height)
        {
            return null;
        }

        public IImage LoadImage(string fileName)
        {
            return null;
        }
    }
}
