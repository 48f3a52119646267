using ObvaVex.Components.Services;

namespace ObvaVex.Commissioning.ViewModels
{
    /// <summary>
    /// Loading operation that shows the progress of the loading of a workspace (see WorkspaceDesignerViewModel.Workspace_Load).
    /// </summary>
    public class ControlProgressWorkspace : LoadingOperation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ControlProgressWorkspace"/> class.
        /// </summary>
        /// <param name="message">The message of the operation.</param>
        /// <param name="title">The title of the operation.</param>
        /// <param name="delay">The delay before the loading is shown, in milliseconds.</param>
        /// <param name="timeout">The timeout of the operation, in milliseconds; -1 for none.</param>
        public ControlProgressWorkspace(string message, string title, int delay, int timeout)
            : base(message, title, delay, timeout)
        {
        }
    }
}
