using System.IO;
using ObvaVex.Components.Services;

namespace ObvaVex.Mobile.Contracts
{
    public interface IMobileDialogService : IDialogService
    {
        /// <summary>
        /// Show the save file dialog.
        /// </summary>
        /// <param name="path">Path to save the file.</param>
        bool SaveFile(string path);

        /// <summary>
        /// Show the open file dialog.
        /// </summary>
        /// <param name="title">Title of the window.</param>
        /// <param name="defaultFileName">Default file name</param>
        /// <param name="defaultExtension">Default extensión. E.g.: 'txt'</param>
        /// <param name="fileName">File name selected.</param>
        Stream BrowseFile(string title, string defaultFileName, string defaultExtension, out string fileName);
    }
}
