/*
 * Popup that asks to pick among values: radio buttons, or check boxes when several may be picked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.UI.Popups
{
    public class SelectPopup : BasePopup
    {
        public SelectPopup(SelectInputDialogViewModel viewModel) : base(viewModel)
        {
            AddLabel(nameof(viewModel.Title), nameof(viewModel.IsTitleVisible), true);
            AddLabel(nameof(viewModel.Message), nameof(viewModel.IsMessageVisible));

            var choices = new List<(string Value, Func<bool> IsChecked)>();
            foreach (var value in viewModel.Values)
            {
                if (viewModel.MultiSelect)
                {
                    var box = new CheckBox();
                    Body.Children.Add(new StackLayout { Orientation = StackOrientation.Horizontal, Children = { box, new Label { Text = value, VerticalOptions = LayoutOptions.Center } } });
                    choices.Add((value, () => box.IsChecked));
                }
                else
                {
                    var radio = new RadioButton { Content = value };
                    Body.Children.Add(radio);
                    choices.Add((value, () => radio.IsChecked));
                }
            }

            AddButton(nameof(viewModel.Ok), null, () =>
            {
                viewModel.Result = choices.Where(choice => choice.IsChecked()).Select(choice => choice.Value).ToArray();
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
