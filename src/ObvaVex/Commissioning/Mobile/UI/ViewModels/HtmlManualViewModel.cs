/*
 * Points the inherited web content view at local HTML manual files through file URLs and shows a
 * progress popup while the content loads.
 */
using ObvaVex.Commissioning.Mobile.Services.Contracts;
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using ObvaVex.Components.Services;
using ObvaVex.Utils;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
  public class HtmlManualViewModel : WebContentViewModel
  {
    public void UpdateUrl(string path)
    {
      // Opens the manual's index.htm in the given folder; the bookmark overload jumps to an anchor
      // in a file.
      WebContentUrl = "file://" + PathUtils.Combine(path, "index.htm");
      ManageWebService = false;
    }

    public void UpdateUrl(string filePath, string bookmark)
    {
      WebContentUrl = "file://" + filePath + "#" + bookmark;
      ManageWebService = false;
    }

    public void UpdateDomain(string domain)
    {
      Domain = "file://" + domain;
    }

    public override void ShowLoading()
    {
      // The popup is shown before the base loading state and hidden after it is cleared; a missing
      // popup service skips both.
      IoC.Instance.Resolve<IPopupService>()?.ShowProgress(new LoadingOperation(Resources.ApplicaStrings.PleaseWait, Resources.ApplicaStrings.Loading, 0, -1));
      base.ShowLoading();
    }

    public override void HideLoading()
    {
      base.HideLoading();
      IoC.Instance.Resolve<IPopupService>()?.HideProgress();
    }
  }
}
