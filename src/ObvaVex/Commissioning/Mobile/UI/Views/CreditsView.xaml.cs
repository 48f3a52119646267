/*
 * Credits page of the CreditsViewModel (namespace ObvaVex.Components.ViewModels, so the navigator looks for this
 * view as ObvaVex.Components.Views.CreditsView). That view model has Title rather than PageTitle: the page title
 * is bound to it.
 */
using ObvaVex.Commissioning.Mobile.UI.Views.BaseClasses;
using ObvaVex.Components.ViewModels;
using Xamarin.Forms;

namespace ObvaVex.Components.Views
{
    public partial class CreditsView : InitContentPage
    {
        public CreditsView()
        {
            InitializeComponent();
        }

        public override void Appear(INavigableViewModel viewModel)
        {
            base.Appear(viewModel);
            SetBinding(TitleProperty, new Binding(nameof(CreditsViewModel.Title)));
        }
    }
}
