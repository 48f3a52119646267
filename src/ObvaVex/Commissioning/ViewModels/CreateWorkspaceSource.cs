namespace ObvaVex.Components.Commands
{
    /// <summary>
    /// Sources a new workspace can be created from.
    /// </summary>
    public enum CreateWorkspaceSource
    {
        /// <summary>
        /// An application binary file (.bin).
        /// </summary>
        Application,

        /// <summary>
        /// A commissioning information file (.stc).
        /// </summary>
        CommissioningInfo,

        /// <summary>
        /// The active target.
        /// </summary>
        Target
    }
}
