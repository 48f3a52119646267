/*
 * Picker whose Android renderer shows a wheel dialog with these button texts.
 */
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.UI.CustomControls
{
    /// <summary>
    /// Picker with its dialog's button texts.
    /// </summary>
    public class CustomListPicker : Picker
    {
        public string CancelButtonText { get; set; }
        public string DoneButtonText { get; set; }
    }
}
