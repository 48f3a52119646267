/*
 * Builds a font asset file name from a family and its bold or italic flags.
 */
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.Droid.Helpers
{
    public static class FontHelper
    {
        public static string GetFontName(string fontFamily, FontAttributes fontAttributes)
        {
            string weight = "Regular";

            bool bold = fontAttributes.HasFlag(Xamarin.Forms.FontAttributes.Bold);
            bool italic = fontAttributes.HasFlag(Xamarin.Forms.FontAttributes.Italic);

            // For example, "OpenSans" with Bold and Italic gives "OpenSans-BoldItalic.ttf", and no
            // flags gives "OpenSans-Regular.ttf".
            if (bold && italic)
                weight = "BoldItalic";
            else if (bold)
                weight = "Bold";
            else if (italic)
                weight = "Italic";

            return $"{fontFamily}-{weight}.ttf";
        }
    }
}
