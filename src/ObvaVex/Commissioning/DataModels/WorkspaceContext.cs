namespace ObvaVex.Commissioning.DataModels
{
    /// <summary>Views of the workspace parameters</summary>
    public enum WorkspaceContext
    {
        /// <summary>No view; the current one is kept</summary>
        None,
        /// <summary>Values of the device</summary>
        Monitoring,
        /// <summary>Values of the active configuration</summary>
        Configurations,
        /// <summary>Parameters of the active profile</summary>
        Profiles
    }
}
