namespace ObvaVex.Components.Services
{
    /// <summary>
    /// Represents all standard multiple types of a message box.
    /// </summary>
    public enum DialogMessageType
    {
        /// <summary>
        /// No standard icon.
        /// </summary>
        None = 0,
        /// <summary>
        /// Error icon.
        /// </summary>
        Error = 1,
        /// <summary>
        /// Question icon.
        /// </summary>
        Question = 2,
        /// <summary>
        /// Exclamation icon.
        /// </summary>
        Exclamation = 3,
        /// <summary>
        /// Warning icon.
        /// </summary>
        Warning = 4,
        /// <summary>
        /// Information icon.
        /// </summary>
        Information = 5,
    }
}
