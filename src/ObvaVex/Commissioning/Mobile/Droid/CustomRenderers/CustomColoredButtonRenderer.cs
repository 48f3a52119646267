/*
 * Gives buttons text and background colours that change with state: pressed, disabled and enabled.
 * When the element is a CustomButton, its colour properties are used. Otherwise named colours from
 * the application resources are used. The font setup runs first in the base renderer.
 */
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ObvaVex.Commissioning.Mobile.UI.CustomControls;
using Android.Content;
using Color = Xamarin.Forms.Color;
using System.Drawing;
using Android.Graphics.Drawables;
using Android.Content.Res;


namespace ObvaVex.Commissioning.Mobile.Droid.CustomRenderers
{
    public class CustomColoredButtonRenderer : CustomFontButtonRenderer
    {
        public CustomColoredButtonRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                // Android uses the first state set that matches, so pressed must come before
                // enabled. Otherwise an enabled button that is pressed would take the enabled
                // colour. The entries in states and colors pair up by index.
                int[][] states = new int[][] {
                    new int[] { Android.Resource.Attribute.StatePressed }, // pressed
                    new int[] { -Android.Resource.Attribute.StateEnabled }, // disabled
                    new int[] { Android.Resource.Attribute.StateEnabled }    // enabled
                };

                // For a CustomButton, `as` gives a value and its colour is used as set. Only for
                // other buttons does `??` read the resource, so only then must these keys exist in
                // Application.Current.Resources.
                int[] colors = new int[] {
                            (Element as CustomButton)?.PressedTextColor.ToAndroid() ?? ((Color)Application.Current.Resources["AccentColor"]).ToAndroid(),
                            (Element as CustomButton)?.DisabledTextColor.ToAndroid() ?? ((Color)Application.Current.Resources["LabelColor3"]).ToAndroid(),
                            (Element as CustomButton)?.EnabledTextColor.ToAndroid() ?? ((Color)Application.Current.Resources["LabelColor3"]).ToAndroid()
                };

                // The background states follow the same pressed-first order, so a pressed button
                // shows the pressed colour and not the enabled one.
                StateListDrawable backgroundDrawableResource = new StateListDrawable();
                backgroundDrawableResource.AddState(new[] { Android.Resource.Attribute.StatePressed }, new ColorDrawable((Element as CustomButton)?.PressedBackgroundColor.ToAndroid() ?? ((Color)Application.Current.Resources["FullColoredButtonColor_Pressed"]).ToAndroid()));
                backgroundDrawableResource.AddState(new[] { -Android.Resource.Attribute.StateEnabled }, new ColorDrawable((Element as CustomButton)?.DisabledBackgroundColor.ToAndroid() ?? ((Color)Application.Current.Resources["AccentColor"]).ToAndroid()));
                backgroundDrawableResource.AddState(new[] { Android.Resource.Attribute.StateEnabled }, new ColorDrawable((Element as CustomButton)?.EnabledBackgroundColor.ToAndroid() ?? ((Color)Application.Current.Resources["AccentColor"]).ToAndroid()));

                // Now set the text colors. of the control
                Control.SetTextColor(new ColorStateList(states, colors));

                // apply the drawable to our control for background
                Control.SetBackground(backgroundDrawableResource);
            }
        }
    }
}
