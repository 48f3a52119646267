/*
 * Answers connection-channel requests with the text form of the mobile workspace's ConnectionType,
 * or null when the workspace view model is not a MobileWorkspace.
 */
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Commissioning.WebServices.Atvise.Services;

namespace ObvaVex.Commissioning.Mobile.Services.Atvise
{
    /// <summary>
    /// Service that manages get connection channel requests from Atvise screen.
    /// </summary>
    public class GetConnectionChannelService : BaseGetConnectionChannelService
    {
        #region Constructor

        public GetConnectionChannelService(WorkspaceDesignerViewModel workspaceDesignerViewModel) : base(workspaceDesignerViewModel) { }

        #endregion

        #region Protected methods

        protected override string GetConnectionChannel()
        {
            // The as-cast together with ?. turns a non-mobile workspace into a null result rather
            // than an exception.
            return (workspaceDesignerViewModel as MobileWorkspace)?.ConnectionType.ToString();
        }

        #endregion
    }
}
