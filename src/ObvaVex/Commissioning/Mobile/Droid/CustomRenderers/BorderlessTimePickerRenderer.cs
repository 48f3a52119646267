/*
 * Shows a Xamarin.Forms TimePicker as a borderless Android EditText that cannot be typed into and
 * opens a native TimePickerDialog when it is clicked or gains focus. OnElementChanged builds the
 * EditText and removes its background, margins and padding. It also sets the cursor drawable and
 * the text colour. Times coming from the Forms element and times chosen in the dialog both pass
 * through SetCurrentDateAndTextValue, which keeps currentDateTime and the shown text in step. The
 * dialog opens at the hour and minute of currentDateTime and reports back through OnTimeSet, which
 * writes TimeProperty on the element.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using ObvaVex.Commissioning.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using DialogStyle = Android.Resource.Style;

namespace ObvaVex.Commissioning.Mobile.Droid.CustomRenderers
{
    public class BorderlessTimePickerRenderer : ViewRenderer<Xamarin.Forms.TimePicker, Android.Widget.EditText>, TimePickerDialog.IOnTimeSetListener
    {
        /// <summary>
        /// Holds the dialog shown last; ShowTimePicker disposes it before creating the next one.
        /// </summary>
        private Android.App.TimePickerDialog dialog;

        /// <summary>
        /// DateTime.MinValue plus the picked TimeSpan; the dialog and the text formatting read only
        /// its time part.
        /// </summary>
        private System.DateTime currentDateTime;

        public BorderlessTimePickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.TimePicker> e)
        {
            base.OnElementChanged(e);

            // When the element is detached, no native control is built.
            if (e.NewElement == null)
                return;

            SetNativeControl(new Android.Widget.EditText(Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity));
            Control.Click += OnControlClick;
            SetCurrentDateAndTextValue(e.NewElement.Time);

            // A null background removes the EditText's default underline, which makes the field
            // borderless.
            Control.Background = null;
            ViewGroup.MarginLayoutParams layoutParams = new ViewGroup.MarginLayoutParams(Control.LayoutParameters);
            layoutParams.SetMargins(0, 0, 0, 0);
            this.LayoutParameters = layoutParams;
            Control.LayoutParameters = layoutParams;
            Control.SetPadding(0, 0, 0, 0);
            this.SetPadding(0, 0, 0, 0);

            // SetTextCursorDrawable exists from API 29; below that, reflection sets TextView's
            // private mCursorDrawableRes field to the same resource.
            if ((int)Android.OS.Build.VERSION.SdkInt >= 29)
            {
                Control.SetTextCursorDrawable(Resource.Drawable.ic_entry_cursor);
            }
            else
            {
                var field = Java.Lang.Class.FromType(typeof(TextView)).GetDeclaredField("mCursorDrawableRes");
                field.Accessible = true;
                field.Set(Control, Resource.Drawable.ic_entry_cursor);
            }

            Control.SetTextColor(e.NewElement.TextColor.ToAndroid());
            // Without a key listener the keyboard cannot edit the text, so the dialog is the only
            // way to change the value.
            Control.KeyListener = null;
            // Opening the dialog on focus covers focus that arrives without a click, such as
            // moving to the next field.
            Control.FocusChange += OnControlFocusChanged;
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Only Time changes resync the text; other property changes are left to the base
            // renderer.
            if (sender is Xamarin.Forms.TimePicker timePicker && e.PropertyName == Xamarin.Forms.TimePicker.TimeProperty.PropertyName)
                SetCurrentDateAndTextValue(timePicker.Time);
        }

        private void OnControlFocusChanged(object sender, FocusChangeEventArgs e)
        {
            if (e.HasFocus)
            { 
                ShowTimePicker();
            }
        }

        private void OnControlClick(object sender, System.EventArgs e)
        {
            ShowTimePicker();
        }

        private void ShowTimePicker()
        {
            dialog?.Dispose();
            // The 24-hour or AM/PM mode comes from Is24Hrs on the default UI culture, and the same
            // culture formats the text.
            dialog = new Android.App.TimePickerDialog(Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity, this, currentDateTime.Hour, currentDateTime.Minute, System.Globalization.CultureInfo.DefaultThreadCurrentUICulture.Is24Hrs());
            dialog.Show();
        }

        public void OnTimeSet(Android.Widget.TimePicker view, int hourOfDay, int minute)
        {
            // Seconds are set to zero because the dialog only picks hours and minutes.
            var time = new System.TimeSpan(hourOfDay, minute, 0);
            Element.SetValue(Xamarin.Forms.TimePicker.TimeProperty, time);
            SetCurrentDateAndTextValue(time);
        }

        private void SetCurrentDateAndTextValue(System.TimeSpan timeSpan)
        {
            // For example, a TimeSpan of 14:30 gives 0001-01-01 14:30, and with a ShortTimePattern
            // of "HH:mm" the text becomes "14:30".
            currentDateTime = System.DateTime.MinValue + timeSpan;
            Control.Text = currentDateTime.ToString(System.Globalization.CultureInfo.DefaultThreadCurrentUICulture.DateTimeFormat.ShortTimePattern);
        }
    }
}
