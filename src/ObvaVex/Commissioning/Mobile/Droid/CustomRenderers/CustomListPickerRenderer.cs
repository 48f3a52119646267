/*
 * Replaces the picker's selection with an AlertDialog holding a NumberPicker wheel of the item
 * strings. The click handler is subscribed only when the renderer is first attached. On click it
 * marks the element focused, builds the dialog with its title and button texts, and shows it.
 * Accept writes the wheel position to SelectedIndex and shows that item as the text. Cancel,
 * Accept and dismissal all clear focus and reset _dialog. While _dialog is not null, further
 * clicks do nothing.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Widget;
using Android.Views;
using ObvaVex.Commissioning.Mobile.UI.CustomControls;

namespace ObvaVex.Commissioning.Mobile.Droid.CustomRenderers
{
    public class CustomListPickerRenderer : PickerRenderer
    {
        /// <summary>
        /// Non-null while a dialog is open. Control_Click returns early then, so a second dialog is
        /// not stacked on top.
        /// </summary>
        private AlertDialog _dialog;
        private IElementController ElementController => Element as IElementController;

        public CustomListPickerRenderer(Context context) : base(context)
        { }

        /// <summary>
        /// Set only on the first attach and read for the button texts.
        /// </summary>
        CustomListPicker customPicker;

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Picker> e)
        {
            base.OnElementChanged(e);


            // The native background is cleared only when the renderer is first attached.
            if (e.OldElement == null)
            {
                Control.Background = null;
            }

            // After a re-attach the method returns here, so Click is not subscribed twice and
            // customPicker keeps the first element.
            if (e.NewElement == null || e.OldElement != null)
                return;

            customPicker = e.NewElement as CustomListPicker;
            Control.Click += Control_Click;
        }



        private void Control_Click(object sender, EventArgs e)
        {
            var picker = Element;

            if (_dialog != null)
                return;

            var numberPicker = new NumberPicker(Context);
            // With no items, the wheel keeps its default range and value.
            if (picker.Items != null && picker.Items.Any())
            {
                // The wheel's range matches the Items indices, so 3 items give values 0 to 2.
                numberPicker.MaxValue = picker.Items.Count - 1;
                numberPicker.MinValue = 0;
                numberPicker.SetDisplayedValues(picker.Items.ToArray());
                numberPicker.WrapSelectorWheel = false;
                numberPicker.DescendantFocusability = DescendantFocusability.BlockDescendants;		//Keyboard is no longer visible
                // Because wrapping is turned off first, a SelectedIndex of -1 (nothing selected)
                // is clamped to 0.
                numberPicker.Value = picker.SelectedIndex;
            }

            var layout = new LinearLayout(Context) { Orientation = Android.Widget.Orientation.Vertical };
            layout.AddView(numberPicker);

            // IsFocused is a read-only key, so it can only be set through SetValueFromRenderer. It
            // stays true while the dialog is shown.
            ElementController.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            var builder = new AlertDialog.Builder(Context);
            builder.SetView(layout);
            builder.SetTitle(picker.Title ?? "");
            // Null texts fall back to "Cancel" and "Accept".
            builder.SetNegativeButton(customPicker.CancelButtonText ?? "Cancel", (s, a) =>
            {
                ElementController.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                _dialog = null;
            });
            builder.SetPositiveButton(customPicker.DoneButtonText ?? "Accept", (s, a) =>
            {
                // The wheel value becomes SelectedIndex. The text is updated only when there are
                // items and the index is not negative.
                ElementController.SetValueFromRenderer(Xamarin.Forms.Picker.SelectedIndexProperty, numberPicker.Value);
                if (Element != null)
                {
                    if (picker.Items.Count > 0 && Element.SelectedIndex >= 0)
                        this.Control.Text = picker.Items[Element.SelectedIndex];
                    ElementController.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                }
                _dialog = null;
            });
            _dialog = builder.Create();
            // This also runs after either button, once _dialog is already null, so Dispose is
            // called only when the dialog is closed in some other way, such as Back or a tap
            // outside.
            _dialog.DismissEvent += (dialogSender, dialogArgs) =>
            {
                ElementController?.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
                _dialog?.Dispose();
                _dialog = null;
            };
            _dialog.Show();
        }

    }
}
