/*
 * Change device page: once shown, its ChangeDeviceViewModel listens for the chosen device's workspace load.
 */
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using ObvaVex.Commissioning.Mobile.UI.Views.BaseClasses;
using ObvaVex.Components.ViewModels;

namespace ObvaVex.Commissioning.Mobile.UI.Views
{
    public partial class ChangeDeviceView : InitContentPage
    {
        public ChangeDeviceView()
        {
            InitializeComponent();
        }

        public override void Appear(INavigableViewModel viewModel)
        {
            base.Appear(viewModel);
            (viewModel as ChangeDeviceViewModel)?.OnInizialize();
        }
    }
}
