namespace ObvaVex.Components.Commands
{
    /// <summary>
    /// Actions on the application carried by a <see cref="WorkspaceMessage"/>.
    /// </summary>
    public enum WorkspaceAction
    {
        /// <summary>
        /// Request to exit the application.
        /// </summary>
        ExitApplication,

        /// <summary>
        /// Request to exit and start the application again.
        /// </summary>
        RestartApplication,

        /// <summary>
        /// The application is exiting: the receivers save their state.
        /// </summary>
        OnExitingApplication
    }
}
