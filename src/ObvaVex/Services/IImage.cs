/*
 * A disposable image with a size, per-pixel reads and writes, and saving to a file.
 */
using System;

namespace ObvaVex.Services
{
    public interface IImage : IDisposable
    {
        int Height { get; }
        int Width { get; }

       
        Color GetPixel(int x, int y);

        void SetPixel(int x, int y, Color color);

     
        void Save(string fileName);
    }
}
