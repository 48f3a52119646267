/*
 * Popup with an alarm's name, description and start and end times.
 */
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.UI.Popups
{
    public class AlarmInfoPopup : BasePopup
    {
        public AlarmInfoPopup(AlarmInfoDialogViewModel viewModel) : base(viewModel)
        {
            AddLabel(nameof(viewModel.Title), null, true);
            AddLabel(nameof(viewModel.Description));
            Body.Children.Add(new Label { Text = ApplicaStrings.From + ":" });
            AddLabel(nameof(viewModel.DateTimeStartText));
            Body.Children.Add(new Label { Text = ApplicaStrings.To + ":" });
            AddLabel(nameof(viewModel.DateTimeEndText));
            AddButton(nameof(viewModel.PositiveButtonText), nameof(viewModel.IsPositiveButtonVisible), () => Close(viewModel.ManualResetEvent));
        }
    }
}
