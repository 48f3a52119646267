/*
 * Page that clears the NFC manager's CanPerformAction flag in OnAppearing and sets it true again
 * in OnDisappearing, so the two overrides must stay paired.
 */
using Xamarin.Forms.Xaml;
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using ObvaVex.Commissioning.Mobile.UI.Views.BaseClasses;

namespace ObvaVex.Commissioning.Mobile.UI.Views
{
	public partial class ChangesListView : InitContentPage
	{
		#region Properties
		public new ChangesListViewModel ViewModel => BindingContext as ChangesListViewModel;
		#endregion

		public ChangesListView()
		{
			InitializeComponent();			
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Skipped when BindingContext isn't a ChangesListViewModel, the manager is null, or
			// the flag has no value.
			if(ViewModel?.BaseNFCManager?.CanPerformAction != null)
				ViewModel.BaseNFCManager.CanPerformAction = false;
		}

		protected override void OnDisappearing()
		{
			if (ViewModel?.BaseNFCManager?.CanPerformAction != null)
				ViewModel.BaseNFCManager.CanPerformAction = true;

			base.OnDisappearing();
		}
	}
}
