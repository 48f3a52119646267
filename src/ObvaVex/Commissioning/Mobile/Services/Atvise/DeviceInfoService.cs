/*
 * Reports the device name as the menu title of the workspace given to the base class, when that
 * workspace is a MobileWorkspace.
 */
using ObvaVex.Commissioning.WebServices.Atvise.Services;
using ObvaVex.Commissioning.ViewModels;

namespace ObvaVex.Commissioning.Mobile.Services.Atvise
{
    /// <summary>
    /// Device info class.
    /// </summary>
    public class DeviceInfoService : BaseDeviceInfoService
    {
        /// <summary>
        /// Do nothing.
        /// </summary>
        /// <param name="workspaceDesignerViewModel">The <see cref="WorkspaceDesignerViewModel"/>.</param>
        public DeviceInfoService(WorkspaceDesignerViewModel workspaceDesignerViewModel) : base(workspaceDesignerViewModel)
        {
        }

        #region Public Methods

        public override string GetDeviceName()
        {
            // The as-cast with ?. yields null instead of throwing when the workspace is another
            // type or is null.
            return (WorkspaceDesignerViewModel as MobileWorkspace)?.MenuTitle;
        }

        #endregion Public Methods
    }
}
