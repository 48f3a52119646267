/*
 * Popup that edits a parameter with the control of its kind (choices, TRUE/FALSE, duration, date and time, or text),
 * and sets the value on OK.
 */
using System.Collections.Generic;
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.UI.Popups
{
    public class ParameterPopup : BasePopup
    {
        public ParameterPopup(CustomParameterDialogViewModel viewModel) : base(viewModel)
        {
            AddLabel(nameof(viewModel.Title), null, true);
            AddLabel(nameof(viewModel.Description));
            if (viewModel.IsSelect)
            {
                foreach (var item in viewModel.ValueList)
                {
                    var radio = new RadioButton { BindingContext = item, Content = item.Text };
                    radio.SetBinding(RadioButton.IsCheckedProperty, nameof(item.IsSelected), BindingMode.TwoWay);
                    Body.Children.Add(radio);
                }
            }
            else if (viewModel.IsDuration)
            {
                Body.Children.Add(new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        NewPicker(nameof(viewModel.HourList), nameof(viewModel.Hour)),
                        NewPicker(nameof(viewModel.MinuteList), nameof(viewModel.Minute)),
                        NewPicker(nameof(viewModel.SecondList), nameof(viewModel.Second))
                    }
                });
            }
            else if (viewModel.IsDate || viewModel.IsTime)
            {
                if (viewModel.IsDate)
                {
                    var date = new DatePicker();
                    date.SetBinding(DatePicker.DateProperty, nameof(viewModel.ValueDate), BindingMode.TwoWay);
                    Body.Children.Add(date);
                }
                if (viewModel.IsTime || viewModel.IsDateTime)
                {
                    var time = new TimePicker();
                    time.SetBinding(TimePicker.TimeProperty, nameof(viewModel.ValueTime), BindingMode.TwoWay);
                    Body.Children.Add(time);
                }
            }
            else if (viewModel.IsBool)
            {
                var picker = new Picker { ItemsSource = new List<string> { "TRUE", "FALSE" }, IsEnabled = viewModel.IsNotReadOnly };
                picker.SetBinding(Picker.SelectedItemProperty, nameof(viewModel.Value), BindingMode.TwoWay);
                Body.Children.Add(picker);
            }
            else
            {
                var entry = AddEntry(nameof(viewModel.Value), viewModel.IsNumeric ? Keyboard.Numeric : Keyboard.Default);
                entry.IsEnabled = viewModel.IsNotReadOnly;
                entry.SetBinding(Entry.PlaceholderProperty, nameof(viewModel.PlaceholderTextLabel));
            }
            AddLabel(nameof(viewModel.UoM));
            AddLabel(nameof(viewModel.MinMax), nameof(viewModel.IsMinMax));
            AddLabel(nameof(viewModel.Error), nameof(viewModel.ErrorExists));
            AddButton(nameof(viewModel.OkButtonText), nameof(viewModel.IsNotReadOnly), () =>
            {
                viewModel.SetVariableFromView();
                Close(viewModel.ManualResetEvent);
            });
            AddButton(nameof(viewModel.CancelButtonText), null, () => Close(viewModel.ManualResetEvent));
        }

        private static Picker NewPicker(string itemsPath, string selectedPath)
        {
            var picker = new Picker();
            picker.SetBinding(Picker.ItemsSourceProperty, itemsPath);
            picker.SetBinding(Picker.SelectedItemProperty, selectedPath, BindingMode.TwoWay);
            return picker;
        }
    }
}
