/*
 * Popup that asks for several texts, an entry each; OK answers the entries' texts in order, cancel null.
 */
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using ObvaVex.Components.Services;
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.UI.Popups
{
    public class MultipleInputPopup : BasePopup
    {
        public MultipleInputPopup(RequestMultipleInputViewModel viewModel) : base(viewModel)
        {
            AddLabel(nameof(viewModel.Title), nameof(viewModel.IsTitleVisible), true);
            AddLabel(nameof(viewModel.Message), nameof(viewModel.IsMessageVisible));
            foreach (var input in viewModel.Values)
            {
                Body.Children.Add(new Label { Text = input.Message, TextColor = (Color)Application.Current.Resources["LabelColor2"] });
                var entry = new Entry
                {
                    BindingContext = input,
                    Placeholder = input.Placeholder,
                    Keyboard = KeyboardOf(input.DialogInputType),
                    IsPassword = input.DialogInputType == DialogInputType.Password || input.DialogInputType == DialogInputType.PasswordNumeric
                };
                entry.SetBinding(Entry.TextProperty, nameof(input.DefaultValue), BindingMode.TwoWay);
                Body.Children.Add(entry);
            }
            AddButton(nameof(viewModel.PositiveButtonText), nameof(viewModel.IsPositiveButtonVisible), () =>
            {
                viewModel.ResultList();
                Close(viewModel.ManualResetEvent);
            });
            AddButton(nameof(viewModel.NegativeButtonText), nameof(viewModel.IsNegativeButtonVisible), () =>
            {
                viewModel.Result = null;
                Close(viewModel.ManualResetEvent);
            });
        }
    }
}
