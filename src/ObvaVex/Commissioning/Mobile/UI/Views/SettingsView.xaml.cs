/*
 * Settings page of the mobile SettingsViewModel.
 */
using ObvaVex.Commissioning.Mobile.UI.Views.BaseClasses;

namespace ObvaVex.Commissioning.Mobile.UI.Views
{
    public partial class SettingsView : InitContentPage
    {
        public SettingsView()
        {
            InitializeComponent();
        }
    }
}
