/*
 * Popup of a message: its title and text, and the positive and negative buttons its buttons setting asks for.
 */
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using ObvaVex.Components.Services;

namespace ObvaVex.Commissioning.Mobile.UI.Popups
{
    public class MessagePopup : BasePopup
    {
        /// <param name="viewModel">The message</param>
        /// <param name="positive">Result of the positive button</param>
        /// <param name="negative">Result of the negative button</param>
        public MessagePopup(ShowMessageViewModel viewModel, DialogResult positive, DialogResult negative) : base(viewModel)
        {
            AddLabel(nameof(viewModel.Title), nameof(viewModel.IsTitleVisible), true);
            AddLabel(nameof(viewModel.Message), nameof(viewModel.IsMessageVisible));
            AddButton(nameof(viewModel.PositiveButtonText), nameof(viewModel.IsPositiveButtonVisible), () =>
            {
                viewModel.Result = positive;
                Close(viewModel.ManualResetEvent);
            });
            AddButton(nameof(viewModel.NegativeButtonText), nameof(viewModel.IsNegativeButtonVisible), () =>
            {
                viewModel.Result = negative;
                Close(viewModel.ManualResetEvent);
            });
        }
    }
}
