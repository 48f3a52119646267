/*
 * Packets manager page: loads the package list when shown and offers a tapped package's actions in a context menu.
 */
using ObvaVex.Commissioning.Mobile.UI.Services;
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using ObvaVex.Commissioning.Mobile.UI.Views.BaseClasses;
using ObvaVex.Commissioning.Mobile.ViewModels.DataModel;
using ObvaVex.Components.ViewModels;
using System;
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.UI.Views
{
    public partial class PacketsManagerView : InitContentPage
    {
        public PacketsManagerView()
        {
            InitializeComponent();
        }

        public override void Appear(INavigableViewModel viewModel)
        {
            base.Appear(viewModel);
            (viewModel as PacketsManagerViewModel)?.InitListAsync();
        }

        private void Package_Tapped(object sender, EventArgs e)
        {
            var view = sender as View;
            if (!(view?.BindingContext is ManifestPackageAdapter package) || package.GetMenuActions == null)
                return;

            var actions = package.GetMenuActions(package);
            if (actions.Count > 0)
                IoC.Instance.Resolve<IContextMenuService>().ShowContextMenu(package, view, actions);
        }
    }
}
