/*
 * Popup with an operation's title, description and progress, refreshed while the operation changes.
 */
using System.ComponentModel;
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using ObvaVex.Components.Services;
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.UI.Popups
{
    public class ProgressPopup : BasePopup
    {
        private readonly ProgressDialogViewModel viewModel;

        public ProgressPopup(ProgressDialogViewModel viewModel) : base(viewModel)
        {
            this.viewModel = viewModel;
            AddLabel(nameof(viewModel.Title), nameof(viewModel.HasTitle), true);
            AddLabel(nameof(viewModel.Description), nameof(viewModel.HasDescription));
            var indicator = new ActivityIndicator { Color = (Color)Application.Current.Resources["AccentColor"] };
            indicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(viewModel.Indeterminate));
            indicator.SetBinding(IsVisibleProperty, nameof(viewModel.Indeterminate));
            Body.Children.Add(indicator);
            var bar = new ProgressBar { ProgressColor = (Color)Application.Current.Resources["AccentColor"] };
            bar.SetBinding(ProgressBar.ProgressProperty, nameof(viewModel.Progress));
            bar.SetBinding(IsVisibleProperty, nameof(viewModel.HasPercentageText));
            Body.Children.Add(bar);
            AddLabel(nameof(viewModel.PercentageText), nameof(viewModel.HasPercentageText));
            AddLabel(nameof(viewModel.ProgressText), nameof(viewModel.HasProgressText));
            viewModel.Operation.PropertyChanged += OnOperationChanged;
        }

        /// <summary>
        /// Stops following the operation and closes the popup
        /// </summary>
        public void Hide()
        {
            viewModel.Operation.PropertyChanged -= OnOperationChanged;
            Close();
        }

        private void OnOperationChanged(object sender, PropertyChangedEventArgs e) => viewModel.Update((LoadingOperation)sender);
    }
}
