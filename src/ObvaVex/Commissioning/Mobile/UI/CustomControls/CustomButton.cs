/*
 * Button with the text and background colours the Android renderer gives its pressed, disabled and enabled states.
 */
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.UI.CustomControls
{
    /// <summary>
    /// Button coloured per state.
    /// </summary>
    public class CustomButton : Button
    {
        public Color PressedTextColor { get; set; }
        public Color DisabledTextColor { get; set; }
        public Color EnabledTextColor { get; set; }
        public Color PressedBackgroundColor { get; set; }
        public Color DisabledBackgroundColor { get; set; }
        public Color EnabledBackgroundColor { get; set; }
    }
}
