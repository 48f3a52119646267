/*
 * Turns a named page from a screen request into the view model to show, resolving it from the
 * container or a MasterPageViewModel factory. Some pages are configured before they are returned:
 * the info page jumps to its device tab, the NFC popup gets a title and a read or write mode, and
 * the parameter list is filtered by tags, search text or an explicit list. The data log gets
 * preset filters, and the alarms page opens on its history. An unrecognised page name returns
 * null.
 */
using System.Linq;
using ObvaVex.Targeting;
using Xamarin.Essentials;
using Xamarin.Forms;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using ObvaVex.Commissioning.WebServices.Atvise.Services;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Components.ViewModels;
using ICSharpCode.SharpZipLib.Zip;
using Xamarin.Forms.Internals;
using ObvaVex.Mobile.Services;
using ObvaVex.Commissioning.BusinessModels;

namespace ObvaVex.Commissioning.Mobile.Services.Atvise
{
    /// <summary>
    /// Service that manages navigation to requests from Atvise screen.
    /// </summary>
    public class NavigateToService : BaseNavigateToService
    {
        /// <summary>
        /// Page names are matched exactly and case-sensitively, and any name not listed falls
        /// through to the null return.
        /// </summary>
        protected override INavigableViewModel CreateRequestedViewModel(NavigateToRequest navigateToRequest)
        {
            switch (navigateToRequest.page)
            {
                case "info":
                    {
                        var infoViewModel = IoC.Instance.Resolve<InfoViewModel>();
                        // Switches the info view to its device page before it is returned.
                        infoViewModel.OnChangePage(infoViewModel.DevicePageIndex);
                        return infoViewModel;
                    }
                case "documents":
                    {
                        var manualViewModel = IoC.Instance.Resolve<ManualsListViewModel>();
                        manualViewModel.PageTitle = ApplicaStrings.Manuals;
                        return manualViewModel;
                    }
                case "configuration":
                    return IoC.Instance.Resolve<ConfigurationsListViewModel>();

                case "dateTime":
                    return IoC.Instance.Resolve<SetTimeViewModel>();

                // Both NFC cases share one popup view model type and differ only in title and
                // NfcRequest mode.
                case "nfcWrite":
                    {
                        var npvm = IoC.Instance.Resolve<NfcPopupViewModel>();
                        npvm.Title = ApplicaStrings.ApproachNFCToWrite;
                        npvm.NfcRequest = NfcRequest.Write;
                        return npvm;
                    }

                case "nfcRead":
                    {
                        var npvm = IoC.Instance.Resolve<NfcPopupViewModel>();
                        npvm.Title = ApplicaStrings.ApproachNFCToRead;
                        npvm.NfcRequest = NfcRequest.Read;
                        return npvm;
                    }

                case "changesList":
                    return MasterPageViewModel.GetWriteParametersViewModel();
                // The parameter list is built from a factory and opened as a child page. Any tag,
                // search or parameter-list filter from the request hides the filter button, so the
                // user cannot change the filter the screen set.
                case "paramsList":
                     {
                    var vm = MasterPageViewModel.ParametersListViewModelFactory();
                    vm.ShowInChildPage = true;
                    if(!string.IsNullOrWhiteSpace(navigateToRequest.tags)){
                        // Tags are split on ';' and matched exactly by name. With "A;B", only tags
                        // named A or B stay enabled, and every other available tag is disabled.
                        var tags = navigateToRequest.tags.Split(';');
                        foreach (var tag in vm.MobileWorkspace.AvailableTags)
                        {
                           tag.Enabled = tags.Contains(tag.Name);
                        }
                        vm.ShowFilterButton = false;
                    }
                    if(!string.IsNullOrWhiteSpace(navigateToRequest.search)){
                        // Search text also hides the filter text field, not only the filter
                        // button.
                        vm.MobileWorkspace.SearchText = navigateToRequest.search;
                        vm.ShowFilterButton = false;
                        vm.ShowFilterText = false;
                    }
                    // ?. makes a null paramList compare as false, so only a non-empty list sets
                    // OrderedParamFilter.
                    if(navigateToRequest.paramList?.Length > 0){
                        vm.OrderedParamFilter = navigateToRequest.paramList;
                        vm.ShowFilterButton = false;
                    }
                    if(!string.IsNullOrWhiteSpace(navigateToRequest.title)){
                        vm.PageTitle = navigateToRequest.title;
                    }
                    return vm;
                }
                case "data":
                {
                    var vm = IoC.Instance.Resolve<LogManagementViewModel>();
                    // A missing presetList leaves PresetFilter null. "x;y" gives the two presets x
                    // and y.
                    vm.PresetFilter = navigateToRequest.presetList?.Split(';').ToArray();
                    return vm;
                }

                case "home":
                    return MasterPageViewModel.DynamicUIViewModelFactory();

                case "setDevName":
                    return IoC.Instance.Resolve<SetDeviceNameViewModel>();

                case "setDevPass":
                    return IoC.Instance.Resolve<SetBlePasswordViewModel>();

                case "updateFW":
                    return IoC.Instance.Resolve<UploadFirmwareViewModel>();

                case "cloneParams":
                    return IoC.Instance.Resolve<CloneViewModel>();

                case "saveParams":
                    return IoC.Instance.Resolve<ConfigurationViewModel>();

                case "alarms":
                    {
                        var alarmslistViewModel = IoC.Instance.Resolve<AlarmListViewModel>();
                        return alarmslistViewModel;
                    }
                case "alarmsHistory":
                    {
                        var alarmslistViewModel = IoC.Instance.Resolve<AlarmListViewModel>();
                        // The history command runs before the view model is returned, so the
                        // alarms page opens on its history view.
                        alarmslistViewModel.CmdHistoryPage?.Execute(null);
                        return alarmslistViewModel;
                    }
                case "disconnect":
                    return IoC.Instance.Resolve<LogoutViewModel>();
                case "packetsManager":
                    return IoC.Instance.Resolve<PacketsManagerViewModel>();
            }
            return null;
        }
    }
}
