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
        /// <summary>
        /// Same as <see cref="OK"/>.
        /// </summary>
        Ok = OK,
        /// <summary>
        /// Same as <see cref="OK"/>.
        /// </summary>
        ok = OK,
        /// <summary>
        /// Same as <see cref="Yes"/>.
        /// </summary>
        yes = Yes,
        /// <summary>
        /// Same as <see cref="OK"/>: the action button.
        /// </summary>
        ActionButton = OK,
        /// <summary>
        /// Same as <see cref="OK"/>: the positive button.
        /// </summary>
        Positive = OK,
        /// <summary>
        /// Same as <see cref="Yes"/>.
        /// </summary>
        Y = Yes,
        /// <summary>
        /// Dialog ended with Abort.
        /// </summary>
        abort = 7,
        /// <summary>
        /// Dialog ended with Ignore.
        /// </summary>
        ignore = 8,
    }
}
