/*
 * Popup that lists two sets of elements (e.g. before and after) under their subtitles and asks to confirm.
 */
using System;
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.UI.Popups
{
    public class ConfirmChangesPopup : BasePopup
    {
        public ConfirmChangesPopup(ConfirmChangesDialogViewModel viewModel) : base(viewModel)
        {
            AddLabel(nameof(viewModel.Title), null, true);
            AddLabel(nameof(viewModel.Subtitle1), null, true);
            Body.Children.Add(new Label { Text = string.Join(Environment.NewLine, viewModel.Elements1) });
            AddLabel(nameof(viewModel.Subtitle2), null, true);
            Body.Children.Add(new Label { Text = string.Join(Environment.NewLine, viewModel.Elements2) });
            AddButton(nameof(viewModel.PositiveButtonText), nameof(viewModel.IsPositiveButtonVisible), () =>
            {
                viewModel.Result = true;
                Close(viewModel.ManualResetEvent);
            });
            AddButton(nameof(viewModel.NegativeButtonText), nameof(viewModel.IsNegativeButtonVisible), () =>
            {
                viewModel.Result = false;
                Close(viewModel.ManualResetEvent);
            });
        }
    }
}
