namespace ObvaVex.Components.Services
{
    /// <summary>
    /// Represents the dialog results for common dialogs.
    /// </summary>
    public enum DialogResult
    {
        /// <summary>
        /// Dialog results was not set.
        /// </summary>
        None = 0,
        /// <summary>
        /// Dialog ended with OK.
        /// </summary>
        OK = 1,
        /// <summary>
        /// Dialog ended with Cancel.
        /// </summary>
        Cancel = 2,
        /// <summary>
        /// Dialog ended with Yes.
        /// </summary>
        Yes = 3,
        /// <summary>
        /// Dialog ended with Yes to All.
        /// </summary>
        YesAll = 4,
        /// <summary>
        /// Dialog ended with No.
        /// </summary>
        No = 5,
        /// <summary>
        /// Dialog ended with No to All.
        /// </summary>
        NoAll = 6,
    }
}
