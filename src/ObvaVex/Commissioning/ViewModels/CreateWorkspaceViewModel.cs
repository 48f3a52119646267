/*
 * Backs the dialog that collects where and how to create a new workspace: a parent folder, a
 * workspace name, a source kind and, for some kinds, a source file. Setting the folder renames the
 * workspace to the first free numbered name. That includes the default, a Workspaces folder under
 * the documents directory, set in the constructor. Folder and name together feed the derived
 * WorkspaceDirectory and WorkspacePath. A Yes result is accepted only when no directory with the
 * chosen name exists in the folder; any other result goes through unchecked.
 */
using System;
using System.IO;
using System.Windows.Input;
using ObvaVex.Commissioning.Resources;
using ObvaVex.Commissioning.Utils;
using ObvaVex.Components.Commands;
using ObvaVex.Components.Services;
using ObvaVex.Components.ViewModels;
using ObvaVex.Utils;

namespace ObvaVex.Commissioning.ViewModels
{
    public class CreateWorkspaceViewModel : BaseDialogViewModel
    {
        #region Attributes

        private string folderName;
        private CreateWorkspaceSource selectedSource;
        private string sourceFilePath;
        private string workspaceName;

        /// <summary>
        /// Holds every value of CreateWorkspaceSource, in the order Enum.GetValues returns them,
        /// which is sorted by underlying value.
        /// </summary>
        private CreateWorkspaceSource[] availableSources = (CreateWorkspaceSource[])Enum.GetValues(typeof(CreateWorkspaceSource));

        #endregion

        #region Properties

        public CreateWorkspaceSource[] AvailableSources
        {
            get => availableSources;
            set => SetProperty(ref availableSources, value);
        }

        public string FolderName
        {
            get => folderName;
            set
            {
                // Only when SetProperty reports a change is the name regenerated; WorkspacePath is
                // raised too because it is derived from the folder.
                if (SetProperty(ref folderName, value))
                {
                    UpdateWorkspaceName();
                    OnPropertyChanged(nameof(WorkspacePath));
                }
            }
        }

        public CreateWorkspaceSource SelectedSource
        {
            get => selectedSource;
            set
            {
                if (SetProperty(ref selectedSource, value))
                {
                    // SourceFileNeeded is computed from the source, so the view must be told it
                    // changed as well.
                    OnPropertyChanged(nameof(SourceFileNeeded));
                }
            }
        }

        public string SourceFilePath
        {
            get => sourceFilePath;
            set => SetProperty(ref sourceFilePath, value);
        }

        /// <summary>
        /// True for Application and CommissioningInfo, the two kinds BrowseSourceFile has a file
        /// filter for.
        /// </summary>
        public bool SourceFileNeeded => SelectedSource == CreateWorkspaceSource.Application ||
                                        SelectedSource == CreateWorkspaceSource.CommissioningInfo;

        public string WorkspaceName
        {
            get => workspaceName;
            set
            {
                if (SetProperty(ref workspaceName, value))
                {
                    OnPropertyChanged(nameof(WorkspacePath));
                }
            }
        }

        public string WorkspaceDirectory => PathUtils.Combine(FolderName, WorkspaceName);

        /// <summary>
        /// With folder F and name N this gives F/N/N.spark, so the file sits inside a directory of
        /// the same name.
        /// </summary>
        public string WorkspacePath => PathUtils.Combine(WorkspaceDirectory, WorkspaceName + ".spark");

        #endregion

        #region Commands

        ICommand cmdBrowseFolder;
        public ICommand CmdBrowseFolder => cmdBrowseFolder ??
            (cmdBrowseFolder = new DelegateCommand(BrowseFolder));

        ICommand cmdBrowseSourceFile;
        public ICommand CmdBrowseSourceFile => cmdBrowseSourceFile ??
            (cmdBrowseSourceFile = new DelegateCommand(BrowseSourceFile));

        #endregion

        #region Constructors

        public CreateWorkspaceViewModel()
        {
            // Default workspace parent folder
            FolderName = PathUtils.Combine(PlatformService.DocumentsDirectory, "Workspaces");
        }

        #endregion

        #region Methods

        /// <summary>
        /// Only a Yes result is validated; if CheckInputs fails, the base call is skipped and no
        /// result is set.
        /// </summary>
        protected override void SetResult(DialogResult result)
        {
            if (result != DialogResult.Yes || CheckInputs())
            {
                base.SetResult(result);
            }
        }

        /// <summary>
        /// Rejects the name when its directory already exists under the folder, writing a debug log
        /// line and showing an error message before returning false.
        /// </summary>
        private bool CheckInputs()
        {
            if (Directory.Exists(PathUtils.Combine(FolderName, WorkspaceName)))
            {
                DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {CommissioningStrings.Error}:{CommissioningStrings.WorkspaceAlreadyExists}");

                DialogService.ShowMessage(new DialogMessageSettings(CommissioningStrings.WorkspaceAlreadyExists,
                                                                    CommissioningStrings.Error,
                                                                    DialogMessageType.Error,
                                                                    DialogButton.OK));

                return false;
            }

            return true;
        }

        private void BrowseFolder()
        {
            string directory = DialogService.BrowseFolder(FolderName);

            // A null or empty path is treated as a cancelled browse and leaves the folder
            // unchanged; otherwise assigning FolderName also renames the workspace.
            if (!string.IsNullOrEmpty(directory))
            {
                FolderName = directory;
                OnPropertyChanged(nameof(FolderName));
            }
        }

        /// <summary>
        /// Picks the file filter from the selected source; for any other source, extension and
        /// description both stay null. The leading dot is trimmed, so ".bin" becomes "bin", and a
        /// result is kept only when exactly one file comes back.
        /// </summary>
        private void BrowseSourceFile()
        {
            string extension = null;
            string encoding = null;

            switch (SelectedSource)
            {
                case CreateWorkspaceSource.Application:
                    extension = ".bin";
                    encoding = CommissioningStrings.Binary;
                    break;
                case CreateWorkspaceSource.CommissioningInfo:
                    extension = ".stc";
                    encoding = CommissioningStrings.Commissioning;
                    break;
            }

            extension = extension?.TrimStart('.');

            string[] files = DialogService.BrowseFile(new DialogFileSettings(encoding, string.Empty, extension));

            if (files != null && files.Length == 1)
            {
                SourceFilePath = files[0];
            }
        }

        /// <summary>
        /// Tries the CommissioningStrings.Workspace text followed by 1, 2 and so on until no
        /// directory of that name exists under FolderName. If the names ending in 1 and 2 are
        /// taken, it stops at 3. Each try goes through the WorkspaceName setter, which raises
        /// WorkspacePath.
        /// </summary>
        private void UpdateWorkspaceName()
        {
            int number = 1;

            do
            {
                WorkspaceName = string.Format("{0}{1}", CommissioningStrings.Workspace, number);

                number++;
            }
            while (Directory.Exists(WorkspaceDirectory));
        }

        #endregion
    }
}
