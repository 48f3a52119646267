/*
 * Adds a line limit to the font label renderer. After the base setup it sets the TextView's
 * maximum line count from CustomLabel.MaxLine, and sets it again whenever that property changes.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using ObvaVex.Commissioning.Mobile.Droid.Helpers;
using ObvaVex.Commissioning.Mobile.UI.CustomControls;
using Java.Lang;
using Plugin.CurrentActivity;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace ObvaVex.Commissioning.Mobile.Droid.CustomRenderers
{
    public class CustomFontCustomLabelRenderer : CustomFontLabelRenderer
    {
        public CustomFontCustomLabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Label> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                // A label that is not a CustomLabel, or a missing element, gets a limit of 1, so
                // it shows a single line.
                Control?.SetMaxLines((Element as CustomLabel)?.MaxLine ?? 1);
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == CustomLabel.MaxLineProperty.PropertyName)
            {
                // Only MaxLine changes are handled here. Font and text changes are left to the
                // base renderer.
                Control?.SetMaxLines((Element as CustomLabel)?.MaxLine ?? 1);
            }
        }
    }
}
