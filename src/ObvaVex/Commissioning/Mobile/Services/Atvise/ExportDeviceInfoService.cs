/*
 * Serves export-device-info requests by delegating to the mobile workspace's ExportAll. The
 * workspace is resolved from the container the first time it is needed and cached in a field after
 * that.
 */
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Response;
using ObvaVex.Commissioning.WebServices.Atvise.DataModels.Request;
using ObvaVex.Commissioning.WebServices.Atvise.Services;
using ObvaVex.Commissioning.ViewModels;

namespace ObvaVex.Commissioning.Mobile.Services.Atvise
{
    /// <summary>
    /// Service that manages export device info requests from web.
    /// </summary>
    public class ExportDeviceInfoService : BaseExportDeviceInfoService
    {
        #region Vars

        private MobileWorkspace mobileWorkspace;

        /// <summary>
        /// The first access resolves WorkspaceDesignerViewModel, casts it to MobileWorkspace and
        /// stores it. Later accesses reuse the stored instance without resolving again.
        /// </summary>
        public MobileWorkspace MobileWorkspace => mobileWorkspace ?? (mobileWorkspace = (MobileWorkspace)IoC.Instance.Resolve<WorkspaceDesignerViewModel>());

        #endregion

        #region Protected methods

        protected override void ExecuteExportDeviceInfo()
        {
            MobileWorkspace.ExportAll();
        }

        #endregion
    }
}
