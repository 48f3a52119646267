/*
 * A text span that draws and measures its text with a typeface loaded from the app's assets and a
 * size taken from a Xamarin Font. Because both passes apply the same settings, the laid-out width
 * matches what is drawn.
 */
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace ObvaVex.Commissioning.Mobile.Droid.Helpers
{
    public class CustomTypefaceSpan : MetricAffectingSpan
    {
        private readonly Typeface _typeFace;
        private readonly TextView _textView;
        private Font _font;

        public CustomTypefaceSpan(TextView textView, string fontFamily, Font font)
        {
            _textView = textView;
            _font = font;

            // An explicit fontFamily is used directly as the asset path. When it is null,
            // FontHelper builds the file name, for example "OpenSans-Bold.ttf".
            _typeFace = Typeface.CreateFromAsset(Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.Assets, fontFamily ?? FontHelper.GetFontName(_font.FontFamily, _font.FontAttributes));
        }

        public override void UpdateDrawState(TextPaint paint)
        {
            ApplyCustomTypeFace(paint);
        }

        public override void UpdateMeasureState(TextPaint paint)
        {
            ApplyCustomTypeFace(paint);
        }

        private void ApplyCustomTypeFace(Paint paint)
        {
            paint.SetTypeface(_typeFace);
            // The size is treated as sp and converted with the text view's display metrics, so it
            // follows the user's font scale.
            paint.TextSize = TypedValue.ApplyDimension(ComplexUnitType.Sp, _font.ToScaledPixel(), _textView.Resources.DisplayMetrics);
        }
    }
}
