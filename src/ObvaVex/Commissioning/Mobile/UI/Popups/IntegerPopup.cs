/*
 * Popup that asks for an integer between the settings' minimum and maximum.
 */
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.UI.Popups
{
    public class IntegerPopup : BasePopup
    {
        public IntegerPopup(RequestIntegerDialogViewModel viewModel) : base(viewModel)
        {
            AddLabel(nameof(viewModel.Title), nameof(viewModel.IsTitleVisible), true);
            AddLabel(nameof(viewModel.Message), nameof(viewModel.IsMessageVisible));
            AddEntry(nameof(viewModel.Value), Keyboard.Numeric);
            AddLabel(nameof(viewModel.ErrorText), nameof(viewModel.IsErrorVisible));
            AddButton(nameof(viewModel.PositiveButtonText), nameof(viewModel.IsPositiveButtonVisible), () =>
            {
                bool inRange = int.TryParse(viewModel.Value, out int value) && value >= viewModel.MinValue && value <= viewModel.MaxValue;
                viewModel.ErrorText = inRange ? viewModel.Validate?.Invoke(viewModel.Value) : $"{viewModel.MinValue}..{viewModel.MaxValue}";
                if (viewModel.IsErrorVisible)
                    return;
                viewModel.Result = value;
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
