/*
 * Code-only view that, each time its base class calls OnAppear, runs CloneViewModel.Clone through
 * TaskUtils.DoAction under the label "OnAppear".
 */
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using ObvaVex.Mobile.Views.BaseClasses;
using ObvaVex.Utils;

namespace ObvaVex.Commissioning.Mobile.UI.Views
{
    public class CloneView : FakeNavigableView<CloneViewModel>
    {
        protected override void OnAppear()
        {
            TaskUtils.DoAction(()=> { ViewModel.Clone();}, "OnAppear");
        }
    }
}
