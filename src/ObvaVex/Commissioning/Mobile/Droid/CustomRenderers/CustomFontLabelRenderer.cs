/*
 * Loads a font file from the app assets for labels and rebuilds the font spans in formatted text
 * so that they use it. OnElementChanged sets the TextView's Typeface, treating Element.FontFamily
 * as an asset path, and then calls UpdateFormattedText. OnElementPropertyChanged calls it again
 * when FormattedText, Text or TextColor changes. UpdateFormattedText finds the internal FontSpan
 * type of Xamarin.Forms by reflection and replaces each such span with a CustomTypefaceSpan over
 * the same range and with the same flags. CustomFontCustomLabelRenderer builds on this class.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using ObvaVex.Commissioning.Mobile.Droid.Helpers;
using Java.Lang;
using Plugin.CurrentActivity;
using System.ComponentModel;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace ObvaVex.Commissioning.Mobile.Droid.CustomRenderers
{
    public class CustomFontLabelRenderer : LabelRenderer
    {
        public CustomFontLabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Label> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement == null) return;

            // FontFamily is read as an asset file path. With no family set, the platform typeface
            // stays.
            if (Control != null && this.Element.FontFamily != null)
            {
                this.Control.Typeface = Typeface.CreateFromAsset(CrossCurrentActivity.Current.Activity.Assets, this.Element.FontFamily);
            }

            UpdateFormattedText();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Should only listen to property changes that might impact formatted text
            if (e.PropertyName == Xamarin.Forms.Label.FormattedTextProperty.PropertyName
                || e.PropertyName == Xamarin.Forms.Label.TextProperty.PropertyName
                || e.PropertyName == Xamarin.Forms.Label.TextColorProperty.PropertyName
                )
            {
                UpdateFormattedText();
            }
        }

        void UpdateFormattedText()
        {
            // Labels that set only plain Text have no FormattedText, so the rebuild is skipped for
            // them.
            if (Element?.FormattedText == null)
            {
                return;
            }

            // This is dumb, you can't share spans across Spanables
            // so you need to rebuild them

            // Hackity hack
            var spanType = typeof(Xamarin.Forms.Platform.Android.FormattedStringExtensions)
                .GetNestedType("FontSpan", BindingFlags.NonPublic);

            // The spans are rebuilt on a new SpannableString copied from the control's current
            // text.
            var currentText = new Android.Text.SpannableString(this.Control.TextFormatted);
            // The class filter returns only FontSpan instances, across the whole text.
            foreach (var span in currentText.GetSpans(0, currentText.ToString().Length, Java.Lang.Class.FromType(spanType)))
            {
                var font = (Font)spanType.GetProperty("Font").GetValue(span, null);
                // A span with no family falls back to the element's family. If both are null, the
                // span is not touched.
                var fontFamily = font.FontFamily ?? Element.FontFamily;
                if (fontFamily != null)
                {
                    var start = currentText.GetSpanStart(span);
                    var end = currentText.GetSpanEnd(span);
                    // Range and flags are saved first, because once the span is removed they can
                    // no longer be read.
                    var spanFlag = currentText.GetSpanFlags(span);

                    currentText.RemoveSpan(span);

                    var customWeight = new CustomTypefaceSpan(this.Control, this.Element.FontFamily, font);

                    currentText.SetSpan(customWeight, start, end, spanFlag);
                }
            }
            // Assigning the rebuilt text shows the new spans.
            this.Control.TextFormatted = currentText;
        }
    }
}
