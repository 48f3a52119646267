/*
 * Makes images, either from a width and height or from a file.
 */
namespace ObvaVex.Services
{
    public interface IResourceService
    {
        IImage CreateImage(int width, int height);
        IImage LoadImage(string fileName);
    }
}
