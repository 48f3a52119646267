namespace ObvaVex.Commissioning.BusinessModels
{
    /// <summary>
    /// Result of the comparison of a parameter in two configurations.
    /// </summary>
    public enum ParameterCompareStatus
    {
        /// <summary>
        /// Both configurations hold the parameter with the same value.
        /// </summary>
        Match,

        /// <summary>
        /// Both configurations hold the parameter with different values.
        /// </summary>
        Unmatch,

        /// <summary>
        /// Only the first configuration holds the parameter.
        /// </summary>
        OnlyA,

        /// <summary>
        /// Only the second configuration holds the parameter.
        /// </summary>
        OnlyB
    }
}
