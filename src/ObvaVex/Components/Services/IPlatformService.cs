using ObvaVex.Components.ViewModels;
using System;

namespace ObvaVex.Components.Services
{
    /// <summary>
    /// Represents a generic wrapper to use when performing platform related operations in the application.
    /// </summary>
    public interface IPlatformService
    {
        #region File Operations

        /// <summary>
        /// Gets the current assembly (executable file) name.
        /// <br>
        /// Remarks: This method returns the current assembly locator (FileName).
        /// </br>
        /// </summary>
        /// <returns>Assembly name (a file name).</returns>
        string AssemblyName { get; }
        /// <summary>
        /// Gets the current assembly (executable file) version.
        /// <br>
        /// Remarks: This method returns the current assembly version.
        /// </br>
        /// </summary>
        /// <returns>Returns an version of the current assembly.</returns>
        string AssemblyVersion { get; }
        /// <summary>
        /// Gets a reserved secure application folder to store all settings.
        /// <br>
        /// Remarks: This method returns a local folder under the current device that the application can use storage.
        /// </br>
        /// </summary>
        /// <returns>Returns an absolute path under the current user document.</returns>
        string ApplicationDataDirectory { get; }

        /// <summary>
        /// Gets a reserved secure application folder (without isolation) to store all other files.
        /// <br>
        /// Remarks: This method returns a local folder under the current device with a name different from <see cref="ApplicationDataDirectory"/>.
        /// </br>
        /// </summary>
        /// <returns>Returns an absolute path of current user document.</returns>
        string ApplicationReservedDirectory { get; }
        /// <summary>
        /// Gets the current windows documents folder.
        /// </summary>
        string DocumentsDirectory { get; }

        /// <summary>
        /// Restarts the application or start a new instance of the app if empty.
        /// </summary>
        /// <param name="fileName">Full path to the local file. If extension is empty, will start only the application.</param>
        void StartApplication(string fileName = null);

        /// <summary>
        /// Opens the specified file path using the default file association in the operative system.
        /// </summary>
        /// <param name="filePath">File path to open.</param>
        bool OpenFilePath(string filePath);

        #endregion
        #region Screen Operations

        /// <summary>
        /// Gets an enumeration representing the current OS platform.
        /// </summary>
        PlatformOS CurrentPlatformOS { get; }
        /// <summary>
        /// Validates if the system is connected to the internet.
        /// </summary>
        /// <param name="timeout">(In milliseconds) Timeout to cancel ping operation. Default is 5 seconds.</param>
        bool IsConnected(int timeout = 5000);

        /// <summary>
        /// Event raised when the connection status changes.
        /// </summary>
        event EventHandler<ConnectionStatusEventArgs> ConnectionStatusChanged;
        /// <summary>
        /// Loads the layout of the application using the specified root view model.
        /// </summary>
        void LoadViewsLayout(INavigableViewModel viewModel);
        /// <summary>
        /// Saves the layout of the application using the specified root view model.
        /// </summary>
        void SaveViewsLayout(INavigableViewModel viewModel);
        /// <summary>
        /// Resets the layout of the application using the specified root view model.
        /// </summary>
        bool ResetViewsLayout(INavigableViewModel viewModel);
        /// <summary>
        /// Disables the main view (for example, while an external dialog is shown).
        /// </summary>
        /// <param name="overrideCursor">True to overrides the cursor to be sure that is showing on the foreground.</param>
        void DisableMainView(bool overrideCursor = true);
        /// <summary>
        /// Re-enables the main view if it was disabled.
        /// </summary>
        void EnableMainView();
        /// <summary>
        /// Activates the main view if it is not foreground, only for desktop versions.
        /// </summary>
        void ActivateMainWiew();
        /// <summary>
        /// Changes the current theme of the application.
        /// </summary>
        /// <param name="themeName">The new theme to change.</param>
        void ChangeTheme(string themeName);

        #endregion
    }
}
