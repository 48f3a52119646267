/*
 * Code-only view with no page: when its UploadFirmwareViewModel appears it runs the firmware upload (UploadFirmwareViewModel.FullDownload).
 */
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using ObvaVex.Mobile.Views.BaseClasses;
using ObvaVex.Utils;

namespace ObvaVex.Commissioning.Mobile.UI.Views
{
    public class UploadFirmwareView : FakeNavigableView<UploadFirmwareViewModel>
    {
        protected override void OnAppear()
        {
            TaskUtils.DoAction(() => ViewModel.FullDownload(), "OnAppear");
        }
    }
}
