/*
 * Applies NumericEntry settings to the native EditText, then loads a font file from the assets and
 * rebuilds font spans as the other font renderers do. The settings cover hiding the underline, a
 * text shadow, padding given as a comma-separated string, selecting all text on focus, and the
 * highlight colour. An entry whose keyboard is Numeric is switched to signed decimal input.
 * UpdateFormattedText replaces each internal FontSpan, found by reflection, with a
 * CustomTypefaceSpan over the same range and with the same flags. Font and colour changes run that
 * rebuild again, but text changes do not.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Text;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using ObvaVex.Commissioning.Mobile.Droid.Helpers;
using ObvaVex.Commissioning.Mobile.UI.CustomControls;
using Java.Lang;
using Plugin.CurrentActivity;
using System.ComponentModel;
using System.Reflection;
using Android.Widget;
using System;

namespace ObvaVex.Commissioning.Mobile.Droid.CustomRenderers
{
    public class CustomFontNumericEntryRenderer : EntryRenderer
    {
        public CustomFontNumericEntryRenderer(Context context) : base(context)
        {

        }
        public void OnValueSet(EditText view, string value)
        {
            view.Text = value;
        }
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Entry> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement == null) return;

            var editText = Control;

            // Elements that are not a NumericEntry skip the styling below but still get the
            // keyboard and font handling.
            var control = Element as NumericEntry;
            if (control != null)
            {
                if (!control.ShowLine)
                {
                    // Setting a plain transparent colour replaces the EditText's background
                    // drawable, and with it the underline that the drawable draws.
                    editText.SetBackgroundColor(Android.Graphics.Color.Transparent);
                }
                if (control.ShowShadow)
                {
                    // The shadow has a blur radius of 5 and is offset 5 right and 5 down, in a
                    // fixed colour.
                    editText.SetShadowLayer(5, 5, 5, Android.Graphics.Color.ParseColor("#94AAD2"));
                }
                // Padding takes either one number for every side or four numbers in Left, Top,
                // Right, Bottom order. For example, "4" gives 4 all round, and "1,2,3,4" gives
                // left 1, top 2, right 3 and bottom 4. Any other count, such as "1,2", leaves
                // every side at 0. double.Parse uses the current culture and throws on text that
                // is not a number.
                if (!string.IsNullOrWhiteSpace(control.Padding))
                {
                    var padding = new Thickness(0);
                    var values_of_padding = control.Padding.Split(',');
                    if (values_of_padding.Length == 1)
                    {
                        padding = new Thickness(double.Parse(values_of_padding[0]));
                    }
                    if (values_of_padding.Length == 4)
                    {
                        padding = new Thickness(
                             double.Parse(values_of_padding[0]),
                             double.Parse(values_of_padding[1]),
                             double.Parse(values_of_padding[2]),
                             double.Parse(values_of_padding[3])
                            );
                    }
                    // The values are cut to whole pixels, so 2.7 becomes 2.
                    editText.SetPadding((int)padding.Left, (int)padding.Top, (int)padding.Right, (int)padding.Bottom);
                }
                // This can only switch select-on-focus on, never off.
                if (control.SelectAllOnFocus)
                {
                    editText.SetSelectAllOnFocus(true);
                }
                if (!string.IsNullOrWhiteSpace(control.HilightBackgroundColor))
                {
                    // The string must be a colour form that Android's ParseColor accepts, such as
                    // "#RRGGBB" or "#AARRGGBB", or the call throws.
                    editText.SetHighlightColor(Android.Graphics.Color.ParseColor(control.HilightBackgroundColor));
                }
            }
            // The numeric keyboard is widened to allow a minus sign and a decimal point, so input
            // such as "-12.5" can be typed.
            if (Element.Keyboard == Keyboard.Numeric)
            {
                editText.InputType = Android.Text.InputTypes.ClassNumber | Android.Text.InputTypes.NumberFlagSigned | Android.Text.InputTypes.NumberFlagDecimal;
            }
            // FontFamily is read as an asset file path. When it is null, the default typeface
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
            if (e.PropertyName == Entry.FontAttributesProperty.PropertyName
                || e.PropertyName == Entry.FontSizeProperty.PropertyName
                || e.PropertyName == Entry.FontFamilyProperty.PropertyName
                || e.PropertyName == Entry.TextColorProperty.PropertyName
                )
            {
                UpdateFormattedText();
            }
        }

        void UpdateFormattedText()
        {
            // With null text there is nothing to rebuild.
            if (Element?.Text == null)
            {
                return;
            }

            // This is dumb, you can't share spans across Spanables
            // so you need to rebuild them

            // Hackity hack
            var spanType = typeof(Xamarin.Forms.Platform.Android.FormattedStringExtensions)
                .GetNestedType("FontSpan", BindingFlags.NonPublic);

            // The spans are rebuilt on a new SpannableString copied from the control's text.
            var currentText = new Android.Text.SpannableString(this.Control.TextFormatted);
            foreach (var span in currentText.GetSpans(0, currentText.ToString().Length, Java.Lang.Class.FromType(spanType)))
            {
                var font = (Font)spanType.GetProperty("Font").GetValue(span, null);
                // A span with no family falls back to the element's family. If both are null, the
                // span stays unchanged.
                var fontFamily = font.FontFamily ?? Element.FontFamily;
                if (fontFamily != null)
                {
                    var start = currentText.GetSpanStart(span);
                    var end = currentText.GetSpanEnd(span);
                    // Range and flags are read before removal, because afterwards they are no
                    // longer available.
                    var spanFlag = currentText.GetSpanFlags(span);

                    currentText.RemoveSpan(span);

                    var customWeight = new CustomTypefaceSpan(this.Control, this.Element.FontFamily, font);

                    currentText.SetSpan(customWeight, start, end, spanFlag);
                }
            }
            // Assigning the rebuilt text shows the replaced spans.
            this.Control.TextFormatted = currentText;
        }
    }
}
