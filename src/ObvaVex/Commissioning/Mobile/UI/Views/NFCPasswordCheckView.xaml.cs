/*
 * Code-behind for a page with a password entry: the entry gets focus as soon as the page appears,
 * and loses both focus and its behaviors when the page goes away.
 */
using ObvaVex.Commissioning.Mobile.UI.Views.BaseClasses;
using ObvaVex.Mobile.Views.BaseClasses;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ObvaVex.Commissioning.Mobile.UI.Views
{
    /// <summary>
    /// Especific <see cref="ContentPage"/> to check the NFC password.
    /// </summary>
    public partial class NFCPasswordCheckView : InitContentPage
    {
        /// <summary>
        /// Public constructor.
        /// </summary>
        public NFCPasswordCheckView()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Runs after the base call so the page is already showing when focus is requested.
            passwordEntry.Focus();
        }

        protected override void OnDisappearing()
        {
            passwordEntry.Unfocus();
            // Behaviors are only added when the page is built, so after this the entry has none if
            // the page appears again.
            passwordEntry.Behaviors.Clear();
            base.OnDisappearing();
        }
    }
}
