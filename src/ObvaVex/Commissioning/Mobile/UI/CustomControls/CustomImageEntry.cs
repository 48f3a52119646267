/*
 * Text entry named as the declaring type of NoBorderEntry's placeholder colour property.
 */
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.UI.CustomControls
{
    /// <summary>
    /// Entry of the UI.
    /// </summary>
    public class CustomImageEntry : Entry
    {
    }
}
