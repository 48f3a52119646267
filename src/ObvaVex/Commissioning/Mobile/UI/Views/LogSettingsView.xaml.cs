/*
 * Log settings page: a tapped setting that is not a switch runs its action off the UI thread (it may ask through dialogs).
 */
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using ObvaVex.Commissioning.Mobile.UI.Views.BaseClasses;
using ObvaVex.Utils;
using System;
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.UI.Views
{
    public partial class LogSettingsView : InitContentPage
    {
        public LogSettingsView()
        {
            InitializeComponent();
        }

        private void Setting_Tapped(object sender, EventArgs e)
        {
            if (!((sender as View)?.BindingContext is LogSettingsViewModel.LogAdapter setting) || !setting.IsEnabled || setting.IsBoolean)
                return;

            TaskUtils.DoAction(() => setting.OnClick?.Invoke(setting), nameof(Setting_Tapped));
        }
    }
}
