/*
 * Box view that the Android renderer can round into a circle.
 */
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.UI.CustomControls
{
    /// <summary>
    /// Box view whose corner radius (BoxView.CornerRadius) the renderer sets to half its size when it is rounded.
    /// </summary>
    public class CustomBoxView : BoxView
    {
        /// <summary>
        /// Gets or sets whether the box is drawn as a circle.
        /// </summary>
        public bool IsRounded { get; set; }
    }
}
