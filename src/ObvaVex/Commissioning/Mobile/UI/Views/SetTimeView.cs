/*
 * Code-only view with no page: when its SetTimeViewModel appears it asks to set the device's clock (SetTimeViewModel.SetTime).
 */
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using ObvaVex.Mobile.Views.BaseClasses;
using ObvaVex.Utils;

namespace ObvaVex.Commissioning.Mobile.UI.Views
{
    public class SetTimeView : FakeNavigableView<SetTimeViewModel>
    {
        protected override void OnAppear()
        {
            TaskUtils.DoAction(() => ViewModel.SetTime(), "OnAppear");
        }
    }
}
