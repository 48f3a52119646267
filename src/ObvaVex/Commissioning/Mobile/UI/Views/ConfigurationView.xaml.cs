/*
 * Code-only view that, whenever its base class calls OnAppear, runs
 * ConfigurationViewModel.Configuration through TaskUtils.DoAction labelled "OnAppear", the same
 * way the clone screen starts cloning.
 */
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using ObvaVex.Mobile.Views.BaseClasses;
using ObvaVex.Utils;

namespace ObvaVex.Commissioning.Mobile.UI.Views
{
    public class ConfigurationView : FakeNavigableView<ConfigurationViewModel>
    {
        protected override void OnAppear()
        {
            TaskUtils.DoAction(()=> { ViewModel.Configuration();}, "OnAppear");
        }
    }
}
