/*
 * Subclasses the standard SwitchRenderer and only passes OnElementChanged on to the base, so
 * switches keep the default Android rendering.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using ObvaVex.Commissioning.Mobile.UI.CustomControls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace ObvaVex.Commissioning.Mobile.Droid.CustomRenderers
{
    public class CustomColoredSwitchRenderer : SwitchRenderer
    {
        public CustomColoredSwitchRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Switch> e)
        {
            base.OnElementChanged(e);
        }
    }
}
