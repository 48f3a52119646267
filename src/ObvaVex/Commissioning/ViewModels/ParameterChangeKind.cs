namespace ObvaVex.Commissioning.ViewModels
{
    /// <summary>
    /// Kind of change of a parameter when a workspace is updated from a newer application.
    /// </summary>
    public enum ParameterChangeKind
    {
        /// <summary>
        /// The parameter is new in the application.
        /// </summary>
        Add,

        /// <summary>
        /// The parameter is no longer in the application.
        /// </summary>
        Remove,

        /// <summary>
        /// The parameter is in both, with a different definition.
        /// </summary>
        Update
    }
}
