/*
 * Share configuration page: a tapped configuration is shared through the ShareConfigurationViewModel.
 */
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using ObvaVex.Commissioning.Mobile.UI.Views.BaseClasses;
using ObvaVex.Utils;
using System;
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.UI.Views
{
    public partial class ShareConfigurationView : InitContentPage
    {
        public ShareConfigurationView()
        {
            InitializeComponent();
        }

        private void Configuration_Tapped(object sender, EventArgs e)
        {
            var viewModel = BindingContext as ShareConfigurationViewModel;
            if (viewModel == null || !((sender as View)?.BindingContext is ShareConfigurationViewModel.ShareConfig config))
                return;

            TaskUtils.DoAction(() => viewModel.ExecuteShare(config.Name, config.Path).Wait(), nameof(Configuration_Tapped));
        }
    }
}
