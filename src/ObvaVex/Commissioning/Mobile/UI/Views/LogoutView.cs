/*
 * Code-only view with no page: when its LogoutViewModel appears it asks to disconnect (LogoutViewModel.Logout).
 */
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using ObvaVex.Mobile.Views.BaseClasses;
using ObvaVex.Utils;

namespace ObvaVex.Commissioning.Mobile.UI.Views
{
    public class LogoutView : FakeNavigableView<LogoutViewModel>
    {
        protected override void OnAppear()
        {
            TaskUtils.DoAction(() => ViewModel.Logout(), "OnAppear");
        }
    }
}
