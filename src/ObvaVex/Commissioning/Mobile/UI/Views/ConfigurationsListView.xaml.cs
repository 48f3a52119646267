/*
 * Configurations page: a configuration's "..." button shows its menu actions (delete, share) in a context menu.
 */
using ObvaVex.Commissioning.Mobile.UI.Services;
using ObvaVex.Commissioning.Mobile.UI.Views.BaseClasses;
using ObvaVex.Commissioning.Mobile.ViewModels.DataModel;
using System;
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.UI.Views
{
    public partial class ConfigurationsListView : InitContentPage
    {
        public ConfigurationsListView()
        {
            InitializeComponent();
        }

        private void Menu_Clicked(object sender, EventArgs e)
        {
            var view = sender as View;
            if (!(view?.BindingContext is ConfigurationListView_ElementAdapter item) || item.GetMenuActions == null)
                return;

            var actions = item.GetMenuActions(item);
            if (actions.Count > 0)
                IoC.Instance.Resolve<IContextMenuService>().ShowContextMenu(item, view, actions);
        }
    }
}
