/*
 * Extends the standard image with stroke width, background and border colour settings. Both
 * colours default to transparent, and content given in markup sets Source.
 */
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.UI.CustomControls
{
    /// <summary>
    /// Represents a cirular shaped image.
    /// </summary>
    [ContentProperty("Source")]
    public class ImageCircle : Image
    {
        #region Properties
        public float StrokeWidth { get; set; }
        public Color ImageBackgroundColor { get; set; } = Color.Transparent;
        public Color BorderColor { get; set; }  = Color.Transparent;

        #endregion Properties
    }
}
