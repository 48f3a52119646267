/*
 * Popup of a message with no buttons: the popup service closes it after a while.
 */
using ObvaVex.Commissioning.Mobile.UI.ViewModels;

namespace ObvaVex.Commissioning.Mobile.UI.Popups
{
    public class MessageAsyncPopup : BasePopup
    {
        public MessageAsyncPopup(ShowMessageAsyncViewModel viewModel) : base(viewModel)
        {
            AddLabel(nameof(viewModel.Title), nameof(viewModel.IsTitleVisible), true);
            AddLabel(nameof(viewModel.Message), nameof(viewModel.IsMessageVisible));
        }
    }
}
