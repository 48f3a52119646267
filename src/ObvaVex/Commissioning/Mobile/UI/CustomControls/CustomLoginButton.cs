using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.UI.CustomControls
{
    /// <summary>
    /// A custom button for the UI login window.
    /// </summary>
    public class CustomLoginButton : Button
    {
        /// <summary>
        /// Gets or sets the radius.
        /// </summary>
        public int Radius { get; set; }
    } // class CustomLoginButton
} // namespace ObvaVex.Commissioning.Mobile.UI.CustomControls
