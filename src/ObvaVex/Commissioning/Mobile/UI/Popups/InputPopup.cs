/*
 * Popup that asks for a text: the entry, the validation error, and OK (validated) and cancel (null) buttons.
 */
using ObvaVex.Commissioning.Mobile.UI.ViewModels;

namespace ObvaVex.Commissioning.Mobile.UI.Popups
{
    public class InputPopup : BasePopup
    {
        public InputPopup(RequestInputDialogViewModel viewModel) : base(viewModel)
        {
            AddLabel(nameof(viewModel.Title), nameof(viewModel.IsTitleVisible), true);
            AddLabel(nameof(viewModel.Message), nameof(viewModel.IsMessageVisible));
            AddEntry(nameof(viewModel.Value), KeyboardOf(viewModel.KeyboardType), viewModel.IsPassword).Placeholder = viewModel.Placeholder;
            AddLabel(nameof(viewModel.ErrorText), nameof(viewModel.IsErrorVisible));
            AddButton(nameof(viewModel.PositiveButtonText), nameof(viewModel.IsPositiveButtonVisible), () =>
            {
                viewModel.ErrorText = viewModel.Validate?.Invoke(viewModel.Value);
                if (viewModel.IsErrorVisible)
                    return;
                viewModel.Result = viewModel.Value;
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
