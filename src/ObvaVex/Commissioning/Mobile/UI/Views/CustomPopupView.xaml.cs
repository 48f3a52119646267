/*
 * Abstract base for popup pages that sends the hardware back button to the bound view model's
 * cancel command instead of closing.
 */
using ObvaVex.Commissioning.Mobile.UI.Views.BaseClasses;
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;

namespace ObvaVex.Commissioning.Mobile.UI.Views
{
    public abstract partial class CustomPopupView : InitContentPage
    {
        public CustomPopupView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A binding context that is null or not a CustomPopupViewModel makes the press do nothing.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Get the view model
            CustomPopupViewModel viewModel = BindingContext as CustomPopupViewModel;

            // Check if the cancel function can be executed
            if ((viewModel != null) && (viewModel.OnCancel != null) && (viewModel.OnCancel.CanExecute(null)))
            {
                // Cancel
                viewModel.OnCancel.Execute(null);
            }
            // Returning true marks the press as handled, so the page stays open even when nothing
            // was cancelled.
            return true;
        }
    }
}
