/*
 * Shows a Xamarin.Forms DatePicker as a plain EditText with no border that cannot be typed into
 * and opens an Android DatePickerDialog on click or on gaining focus. OnElementChanged creates the
 * native control once, removes its background, margins and padding, sets the cursor drawable, and
 * writes the element's date as text in DateUtils.DateFormat. ShowDatePicker parses that text back
 * to choose the dialog's starting day. OnDateSet writes the picked date to both the element and
 * the text. The dialog field holds the last dialog shown, and ShowDatePicker dismisses it before
 * opening a new one.
 */
using Android.App;
using ObvaVex.Commissioning.Utils;
using ObvaVex.Commissioning.Mobile.UI.CustomControls;
using System;
using System.ComponentModel;
using System.Globalization;
using Android.Views;
using Xamarin.Forms.Platform.Android;
using Xamarin.Forms;
using Android.Widget;
using Plugin.CurrentActivity;
using Android.OS;
using ObvaVex.Commissioning.Mobile.Droid;
using ObvaVex.Targeting;
using DatePicker = Xamarin.Forms.DatePicker;

namespace ObvaVex.Commissioning.Mobile.Droid.CustomRenderers
{

    /// <summary>
    /// Borderless date picker renderer.
    /// </summary>
    public class BorderlessDatePickerRenderer : ViewRenderer<DatePicker, EditText>, DatePickerDialog.IOnDateSetListener
    {
        /// <summary>
        /// Kept so that a repeated click or focus can close the earlier dialog before a new one
        /// opens.
        /// </summary>
        DatePickerDialog dialog;
        public BorderlessDatePickerRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            base.OnElementChanged(e);

            if (e.NewElement == null) return;

            // The control and its handlers are created together, so later element changes reuse
            // the control without subscribing Click and FocusChange a second time.
            if (Control == null)
            {
                SetNativeControl(new Android.Widget.EditText(CrossCurrentActivity.Current.Activity));
                Control.Click += Control_Click;
                Control.FocusChange += Control_FocusChange;
            }
            Control.Background = null;
            // Margins are zeroed, and the same params object is given to both the renderer and the
            // control.
            ViewGroup.MarginLayoutParams layoutParams = new ViewGroup.MarginLayoutParams(Control.LayoutParameters);
            layoutParams.SetMargins(0, 0, 0, 0);
            LayoutParameters = layoutParams;
            Control.SetTextColor(e.NewElement.TextColor.ToAndroid());
            Control.LayoutParameters = layoutParams;
            Control.SetPadding(0, 0, 0, 0);

            // From API 29 the cursor drawable is set through the public method. Below that, the
            // private TextView field is set by reflection to the same resource.
            if ((int)Build.VERSION.SdkInt >= 29) Control.SetTextCursorDrawable(Resource.Drawable.ic_entry_cursor);
            else
            {
                var cursorDrawableResourceField = Java.Lang.Class
                        .FromType(typeof(TextView))
                        .GetDeclaredField("mCursorDrawableRes");
                cursorDrawableResourceField.Accessible = true;
                cursorDrawableResourceField.Set(Control, Resource.Drawable.ic_entry_cursor);
            }

            this.SetPadding(0, 0, 0, 0);

            Control.Text = e.NewElement.Date.ToString(DateUtils.DateFormat);
            // With no key listener the text cannot be typed, so the date changes only through the
            // dialog.
            Control.KeyListener = null;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            var picker = sender as DatePicker;
            if (picker != null && e.PropertyName == DatePicker.DateProperty.PropertyName)
            {
                Control.Text = picker.Date.ToString(DateUtils.DateFormat);
            }
        }

        private void Control_FocusChange(object sender, FocusChangeEventArgs e)
        {
            if (e.HasFocus)
            {
                ShowDatePicker();
            }
        }

        private void Control_Click(object sender, EventArgs e)
        {
            ShowDatePicker();
        }

        private void ShowDatePicker()
        {
            // Any error while closing the old dialog is swallowed so that a new dialog can still
            // open.
            if (dialog != null)
            {
                try
                {
                    dialog.Dismiss();
                    dialog.Dispose();
                    dialog = null;
                }
                catch { }
            }

            // If the text does not parse under the default thread UI culture, for example when it
            // is empty, the dialog opens on today instead.
            if (!DateTime.TryParse(this.Control.Text, CultureInfo.DefaultThreadCurrentUICulture, DateTimeStyles.AllowWhiteSpaces, out DateTime date)) date = DateTime.Now;

            // Android months are zero-based, so a March date (Month 3) is passed as 2.
            dialog = new DatePickerDialog(CrossCurrentActivity.Current.Activity, this, date.Year, date.Month - 1, date.Day);

            // The element's limits are converted to milliseconds elapsed since
            // DateAndTime.MinValue, the unit that MinDate and MaxDate take.
            dialog.DatePicker.MinDate = (long)(Element.MinimumDate - DateAndTime.MinValue).TotalMilliseconds;
            dialog.DatePicker.MaxDate = (long)(Element.MaximumDate - DateAndTime.MinValue).TotalMilliseconds;

            dialog.Show();

        }

        /// <summary>
        /// The dialog reports a zero-based month, so a month of 11 becomes December (12). Setting
        /// the text directly keeps it in line with the picked date even if Date does not change.
        /// </summary>
        public void OnDateSet(Android.Widget.DatePicker view, int year, int month, int dayOfMonth)
        {
            DateTime date = new DateTime(year, month + 1, dayOfMonth);
            this.Element.SetValue(DatePicker.DateProperty, date);
            Control.Text = date.ToString(DateUtils.DateFormat);
        }
    }
}
