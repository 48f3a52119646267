/*
 * Offers one command that opens the app store page, used when the app must be updated.
 */
using ObvaVex.Commissioning.Contracts;
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using ObvaVex.Components.Commands;
using System.Windows.Input;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
  public class ForceAppUpdateViewModel : BaseMobileNavigableViewModel
  {
    private ICommand cmdUpdate;

    public ICommand CmdUpdate
    {
      get
      {
        return cmdUpdate ?? (cmdUpdate =
          new DelegateCommand(UpdateApp));
      }
    }

    private void UpdateApp()
    {
      // Nothing happens if no store service is registered.
      IoC.Instance.Resolve<IStoreService>()?.NavigateToStore();
    }
  }
}
