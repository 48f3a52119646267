/*
 * Customizes the shared mobile commissioning app by subclassing its App and writing colours into
 * the application-wide resource dictionary, where pages and dialogs can look them up by key. Base
 * initialization runs only after these keys are set, and opening the landing page is passed
 * straight to the base class.
 */
using ObvaVex.Commissioning.Mobile.UI;
using Xamarin.Forms;

namespace Rendarel.UI
{
    public class App : ObvaVex.Commissioning.Mobile.UI.App
    {
        protected override void CustomInitializations()
        {

            Color Accent_Color = Color.FromHex(ACCENT_COLOR_HEX);
            Color DESCRIPTION_COLOR = Color.FromHex("#D8DBE7");
            Color BACKGROUND_COLOR = Color.FromHex(BACKGROUND_COLOR_HEX);
            Color BTN_DISABLED_COLOR = Color.FromHex(BTN_DISABLED_COLOR_HEX);
            Color SECONDARY_COLOR = Color.FromHex(SECONDARY_COLOR_HEX);
            Color BTN_DISABLED_TEXT_COLOR = Color.FromHex(BTN_DISABLED_COLOR_HEX);
            //Eigene Stilarten
            App.Current.Resources["AccentColor"] = Accent_Color;
            // Action bar text reuses the accent colour, so changing the accent changes both.
            App.Current.Resources["ActionBarTextColor"] = Accent_Color;
            App.Current.Resources["StatusBarBackgroundColor"] = Color.FromHex("#AEB0BA");
            App.Current.Resources["MenuItemTextColor"] = Color.FromHex("#FFFFFF");

            App.Current.Resources["PagesBackgroundColor"] = BACKGROUND_COLOR;
            App.Current.Resources["ActionBarBackgroundColor"] = DESCRIPTION_COLOR;

            #region InputDialog
            // The dialog and its display area share the accent background, and both show text in
            // the secondary colour.
            App.Current.Resources["InputDialog_BackgroundColor"] = Accent_Color;
            App.Current.Resources["InputDialog_TitleColor"] = Color.FromHex("#FFFFFF");
            App.Current.Resources["InputDialog_DescriptionColor"] = SECONDARY_COLOR;
            App.Current.Resources["InputDialog_Display_BackgroundColor"] = Accent_Color;
            App.Current.Resources["InputDialog_Display_TextColor"] = SECONDARY_COLOR;
            App.Current.Resources["InputDialog_SeparatorColor"] = BTN_DISABLED_COLOR;
            App.Current.Resources["InputDialog_ButtonText_Color"] = Color.FromHex("#FFFFFF");
            App.Current.Resources["InputDialog_ButtonText_PressedColor"] = SECONDARY_COLOR;
            App.Current.Resources["InputDialog_ButtonText_DisabledColor"] = BTN_DISABLED_TEXT_COLOR;
            #endregion

            // Xamarin.Forms expands the shorthand #999 to #999999.
            App.Current.Resources["MenuFooterTextColor"] = Color.FromHex("#999");
            base.CustomInitializations();
        }

        protected override void OpenLandingPage()
        {
            // Adds nothing to the base landing-page behaviour.
            base.OpenLandingPage();
        }
    }
}
