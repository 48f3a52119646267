using Android.Graphics;
using Android.Graphics.Drawables;
using ObvaVex.Commissioning.Mobile.Services.Contracts;
using System.IO;
using Android.App;
using System.Linq;

namespace ObvaVex.Commissioning.Mobile.Droid
{
    /// <summary>
    /// Looks up a drawable by its resource name in the app package and returns it as PNG bytes; the
    /// quality of 100 has no effect on PNG, which is lossless.
    /// </summary>
    internal class DroidResourceStreamer : IResourceStreamer
    {
        public byte[] GetResourceBuffer(string resName)
        {
            // The drawable has to be a BitmapDrawable; an unknown name or another drawable type
            // makes this line throw instead of returning null.
            Bitmap bitmap = (Android.App.Application.Context.GetDrawable(Android.App.Application.Context.Resources.GetIdentifier(resName, "drawable", Android.App.Application.Context.PackageName)) as BitmapDrawable).Bitmap;
            byte[] bitmapData = null;
            if (bitmap != null)
            {
                using (var stream = new MemoryStream())
                {
                    bitmap.Compress(Bitmap.CompressFormat.Png, 100, stream);
                    bitmapData = stream.ToArray();
                }
            }

            return bitmapData;
        }
    }
}
