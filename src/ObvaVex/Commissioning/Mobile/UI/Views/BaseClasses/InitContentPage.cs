/*
 * Base of the app's pages: a page bound to its navigable view model, shown through the app's navigator (the
 * master-detail page) when its view model appears and taken away when it disappears.
 */
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using ObvaVex.Components.ViewModels;
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.UI.Views.BaseClasses
{
    public class InitContentPage : ContentPage, INavigableView
    {
        public string BindId { get; set; }

        public BaseMobileNavigableViewModel ViewModel => BindingContext as BaseMobileNavigableViewModel;

        public virtual void Appear(INavigableViewModel viewModel)
        {
            BindingContext = viewModel;
            SetBinding(TitleProperty, new Binding(nameof(BaseMobileNavigableViewModel.PageTitle)));
            BaseMobileNavigableViewModel.InitializeContext(viewModel);
            IoC.Instance.Resolve<IMobileNavigator>().NavigateTo(this, viewModel.IsModal);
        }

        public virtual void Disappear()
        {
            IoC.Instance.Resolve<IMobileNavigator>().GoBack(ViewModel?.IsModal ?? false);
        }
    }
}
