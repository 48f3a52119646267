/*
 * Loads a font file from the app assets for Android buttons and rebuilds the text's font spans so
 * that they use it. OnElementChanged sets the control's Typeface, treating Element.FontFamily as
 * an asset path, and then calls UpdateFormattedText. OnElementPropertyChanged calls it again when
 * the text, font or colour changes. UpdateFormattedText finds the internal FontSpan type of
 * Xamarin.Forms by reflection. It replaces each FontSpan with a CustomTypefaceSpan over the same
 * range and with the same flags. The coloured and login button renderers build on this class.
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
    public class CustomFontButtonRenderer : ButtonRenderer
    {
        public CustomFontButtonRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(ElementChangedEventArgs<Button> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement == null) return;

            // FontFamily must name a font file among the app assets, because CreateFromAsset loads
            // it by that path.
            if (Control != null && Element.FontFamily != null)
            {
                AssetManager assetManager = CrossCurrentActivity.Current.Activity.Assets;
                Control.Typeface = Typeface.CreateFromAsset(assetManager, Element.FontFamily);
            }

            UpdateFormattedText();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Only properties that can change the text or how it is drawn cause the spans to be
            // rebuilt.
            if (e.PropertyName == Button.TextProperty.PropertyName
                || e.PropertyName == Button.FontAttributesProperty.PropertyName
                || e.PropertyName == Button.FontProperty.PropertyName
                || e.PropertyName == Button.FontSizeProperty.PropertyName
                || e.PropertyName == Button.FontFamilyProperty.PropertyName
                || e.PropertyName == Button.TextColorProperty.PropertyName
                )
            {
                UpdateFormattedText();
            }
        }

        void UpdateFormattedText()
        {
            if (Element?.Text == null)
            {
                return;
            }

            // This is dumb, you can't share spans across Spanables
            // so you need to rebuild them

            // Hackity hack
            var spanType = typeof(Xamarin.Forms.Platform.Android.FormattedStringExtensions)
                .GetNestedType("FontSpan", BindingFlags.NonPublic);
            // The span work is done on a new SpannableString built from the control's current text
            // and is then assigned back.
            var currentText = new Android.Text.SpannableString(Control.TextFormatted);
            // The class filter returns only FontSpan instances, across the whole text.
            foreach (var span in currentText.GetSpans(0, currentText.ToString().Length, Java.Lang.Class.FromType(spanType)))
            {
                var font = (Font)spanType.GetProperty("Font").GetValue(span, null);
                // A span with no family of its own falls back to the element's family. If both are
                // null, the span is left unchanged.
                var fontFamily = font.FontFamily ?? Element.FontFamily;
                if (fontFamily != null)
                {
                    var start = currentText.GetSpanStart(span);
                    var end = currentText.GetSpanEnd(span);
                    // Start, end and flags are read before RemoveSpan, because a removed span no
                    // longer reports its position.
                    var spanFlag = currentText.GetSpanFlags(span);

                    currentText.RemoveSpan(span);

                    var customWeight = new CustomTypefaceSpan(Control, Element.FontFamily, font);

                    currentText.SetSpan(customWeight, start, end, spanFlag);
                }
            }
            // Assigning the rebuilt text shows the replaced spans.
            Control.TextFormatted = currentText;
        }
    }
}
