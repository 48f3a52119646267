namespace ObvaVex.Commissioning.BusinessModels
{
    /// <summary>
    /// Kinds of <see cref="Profile"/>.
    /// </summary>
    public enum ProfileType
    {
        /// <summary>
        /// A profile that gives its parameters to the user.
        /// </summary>
        Default,

        /// <summary>
        /// A profile that is not the user interface one.
        /// </summary>
        Standard,

        /// <summary>
        /// The legacy user interface profile, whose parameters can be hidden by visibility parameters.
        /// </summary>
        UI
    }
}
