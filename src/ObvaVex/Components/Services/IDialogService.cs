namespace ObvaVex.Components.Services
{
    /// <summary>
    /// Representes a dialog service to use in the application.
    /// </summary>
    public interface IDialogService
    {
        /// <summary>
        /// Shows a dialog with a message and an input text and validates (using <see cref="DialogInputSettings"/>) what the user provides.
        /// </summary>
        string RequestInput(DialogInputSettings settings);
        /// <summary>
        /// Shows a dialog with a message and an input number text and validates (using <see cref="DialogInputIntegerSettings"/>) what the user provides.
        /// </summary>
        int? RequestInteger(DialogInputIntegerSettings settings);

        /// <summary>
        /// Shows a dialog with multiple options to select (using <see cref="DialogInputSettings"/>).
        /// </summary>
        string[] SelectInput(DialogInputSettings settings);
        
        /// <summary>
        /// Shows a timed notification using the specified settings and timeout.
        /// </summary>
        /// <param name="timeoutMilliseconds">Time to show the message in milliseconds.</param>
        /// <param name="settings">Settings to the notification.</param>
        void ShowMessageAsync(DialogMessageSettings settings, int timeoutMilliseconds = 2000);
        /// <summary>
        /// Shows a dialog with a standard message included.
        /// </summary>
        DialogResult ShowMessage(DialogMessageSettings settings);
        /// <summary>
        /// Shows a non-modal message that can be modified during the application lifecycle, keeping in the foreground of the application.
        /// </summary>
        IDialog NonModalShowMessage(DialogMessageSettings settings);

        /// <summary>
        /// Hides a notification (<see cref="ShowNotification(DialogMessageSettings)"/>).
        /// </summary>
        void HideNotification();
        /// <summary>
        /// Shows a notification on the current application (usually using a pop overlay window).
        /// It is necessary to call <see cref="HideNotification"/> to hide this notification after finishing.
        /// It will return void after starting the notification (as it will run asynchronously).
        /// </summary>
        void ShowNotification(DialogMessageSettings settings);

        /// <summary>
        /// Open a dialog to save a single file.
        /// </summary>
        /// <param name="settings">Settings of the file dialog.</param>
        string SaveFile(DialogFileSettings settings);

        /// <summary>
        /// Give user to browse files selecting all files.
        /// </summary>
        /// <returns>File path of all files selected.</returns>
        string[] BrowseFile(DialogFileSettings settings);

        /// <summary>
        /// Give user to browse a folder.
        /// </summary>
        /// <param name="defaultFolderName">Default folder to open in browser (avoid using this option, as it not supported by OS directly).</param>
        /// <returns>Selected folder path or empty string if canceled.</returns>
        string BrowseFolder(string defaultFolderName = null);
    }
}
