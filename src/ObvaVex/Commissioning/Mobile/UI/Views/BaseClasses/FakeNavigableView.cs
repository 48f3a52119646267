/*
 * A view with no page: its view model appears, the view runs OnAppear, and nothing is shown.
 */
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using ObvaVex.Components.ViewModels;

namespace ObvaVex.Mobile.Views.BaseClasses
{
    public class FakeNavigableView<TViewModel> : INavigableView where TViewModel : class
    {
        public string BindId { get; set; }

        public TViewModel ViewModel { get; private set; }

        public void Appear(INavigableViewModel viewModel)
        {
            ViewModel = viewModel as TViewModel;
            BaseMobileNavigableViewModel.InitializeContext(viewModel);
            OnAppear();
        }

        public void Disappear()
        {
            BaseMobileNavigableViewModel.ReleaseContext(ViewModel);
        }

        protected virtual void OnAppear()
        {
        }
    }
}
