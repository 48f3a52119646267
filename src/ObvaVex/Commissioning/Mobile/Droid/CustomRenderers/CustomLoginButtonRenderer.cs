/*
 * Styles the login button. Its text colour depends on state, using colours from the application
 * resources, and its background, corner radius and border are set on the Forms element. The font
 * setup runs first in the base renderer.
 */
using ObvaVex.Commissioning.Mobile.UI.CustomControls;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace ObvaVex.Commissioning.Mobile.Droid.CustomRenderers
{
    class CustomLoginButtonRenderer : CustomFontButtonRenderer
    {
        public CustomLoginButtonRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                // Pressed comes before enabled because Android uses the first matching state set.
                // The colors below pair with these sets by index.
                int[][] states = new int[][] {
                    new int[] { Android.Resource.Attribute.StatePressed }, // pressed
                    new int[] { -Android.Resource.Attribute.StateEnabled }, // disabled
                    new int[] { Android.Resource.Attribute.StateEnabled }    // enabled
                };

                // There is no fallback here, so each of these resource keys must exist in
                // Application.Current.Resources.
                int[] colors = new int[] {
                            ((Color)Application.Current.Resources["AccentColor"]).ToAndroid(),
                            ((Color)Application.Current.Resources["LoginButtonEnabledTextColor"]).ToAndroid(),
                            ((Color)Application.Current.Resources["AccentColor"]).ToAndroid()
                };

                Control.SetTextColor(new Android.Content.Res.ColorStateList(states, colors));
                // These are written to the Forms element, not the native view, so they replace any
                // values set in XAML each time an element is attached. The corner radius and
                // border width are in Forms units.
                Element.BackgroundColor = (Color)Application.Current.Resources["LoginButtonBackgroundColor"];
                Element.CornerRadius = 25;
                Element.BorderWidth = 1;
                Element.BorderColor = (Color)Application.Current.Resources["AccentColor"];
            }
        }
    }
}
