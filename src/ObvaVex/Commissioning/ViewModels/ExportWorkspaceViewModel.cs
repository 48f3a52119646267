/*
 * Drives the workspace export dialog. The constructor copies the profile, configuration and
 * language names from the workspace into selectable lists, and commands let the user build a list
 * of documentation files and pick a target folder. Accepting the dialog with a positive result
 * passes ExportPackageFiles to the loading service. That method creates a versioned folder tree
 * under FolderName and writes the commissioning file, the selected profiles, configurations and
 * languages, a local-parameters file, the copied documents and a project-info file, in that order.
 */
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Components.Commands;
using ObvaVex.Components.Resources;
using ObvaVex.Components.Services;
using ObvaVex.Components.ViewModels;
using ObvaVex.Data.DataModels;
using ObvaVex.Targeting;
using ObvaVex.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows.Input;

namespace ObvaVex.Commissioning.ViewModels
{
    /// <summary>
    /// View model for the workspace export dialog.
    /// </summary>
    public class ExportWorkspaceViewModel : BaseDialogViewModel
    {
        /// <summary>
        /// Source of every exported item. It is read again at export time, so the export reflects
        /// the workspace's state when the dialog is accepted.
        /// </summary>
        Workspace workspace;
        string folderName;
        bool isLoading;

        /// <summary>
        /// Gets or sets the folder name used to export the workspace files.
        /// </summary>
        public string FolderName 
        {
            get => folderName;
            set => SetProperty(ref folderName, value);
        }

        /// <summary>
        /// Gets or sets a value indicating whether it is loading the workspace information.
        /// </summary>
        public bool IsLoading 
        {
            get => isLoading;
            set => SetProperty(ref isLoading, value);
        }

        /// <summary>
        /// Gets the list of configurations to export.
        /// </summary>
        public IList<SelectableItemViewModel> Configurations { get; } = new ObservableCollection<SelectableItemViewModel>(); 
        /// <summary>
        /// Gets the list of documentation files to include in the package.
        /// </summary>
        public IList<string> DocumentationFiles { get; } = new ObservableCollection<string>(); 
        /// <summary>
        /// Gets the list of languages to export.
        /// </summary>
        public IList<SelectableItemViewModel> Languages { get; } = new ObservableCollection<SelectableItemViewModel>();
        /// <summary>
        /// Gets the list of profiles to export.
        /// </summary>
        public IList<SelectableItemViewModel> Profiles { get; } = new ObservableCollection<SelectableItemViewModel>();

        /// <summary>
        /// Gets the command to add documentation.
        /// </summary>
        public ICommand CmdAddDocumentation => cmdAddDocumentation ?? (cmdAddDocumentation = new DelegateCommand(AddDocumentation));
        /// <summary>
        /// Each command is created on the first read of its property and cached in its field, so
        /// later reads return the same instance.
        /// </summary>
        ICommand cmdAddDocumentation;

        /// <summary>
        /// Gets the command to browse a folder.
        /// </summary>
        public ICommand CmdBrowseFolder => cmdBrowseFolder ?? (cmdBrowseFolder = new DelegateCommand(BrowseFolder));
        ICommand cmdBrowseFolder;

        /// <summary>
        /// Gets the command to clear the documentation list.
        /// </summary>
        public ICommand CmdClearDocumentation => cmdClearDocumentation ?? (cmdClearDocumentation = new DelegateCommand(ClearDocumentation));
        ICommand cmdClearDocumentation;

        /// <summary>
        /// Gets the command to remove a documentation file.
        /// </summary>
        public ICommand CmdRemoveDocumentation => cmdRemoveDocumentation ?? (cmdRemoveDocumentation = new DelegateCommand<string>(RemoveDocumentation));
        /// <summary>
        /// The generic command receives the path of the document to remove as its parameter.
        /// </summary>
        ICommand cmdRemoveDocumentation;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExportWorkspaceViewModel"/> class.
        /// </summary>
        public ExportWorkspaceViewModel(Workspace workspace, string folderName)
        {
            this.workspace = workspace;
            foreach (var profile in this.workspace.Profiles)
            {
                // Profiles, and the configurations below, all start unselected.
                Profiles.Add(new SelectableItemViewModel(profile.Name, false));
            }

            foreach (var configuration in this.workspace.Configurations)
            {
                Configurations.Add(new SelectableItemViewModel(configuration.Name, false));
            }

            foreach (var language in this.workspace.Languages)
            {
                // Both boolean arguments are true only for a null or empty name: a language named
                // "" is added as (…, true, true), while "English" is added as (…, false, false).
                var isEmptyLanguage = string.IsNullOrEmpty(language.Name);
                Languages.Add(new SelectableItemViewModel(language.Name, isEmptyLanguage, isEmptyLanguage));
            }

            // Set through the property rather than the field, so bound views are notified of the
            // initial folder.
            FolderName = folderName;
        }

        /// <summary>
        /// Exports the workspace when the dialog is accepted.
        /// </summary>
        protected override void SetResult(DialogResult result)
        {
            if (result == DialogResult.Positive)
            {
                // This checks how many items the lists hold, not how many are selected. A
                // workspace with no profiles and no configurations therefore exports nothing, even
                // if languages or documents were chosen.
                if (Profiles.Count > 0 || Configurations.Count > 0)
                {
                    ExecuteExport();
                }
            }

            // Runs for every result, after any export has been started.
            base.SetResult(result);
        }

        /// <summary>
        /// Validates a specific property of the view model.
        /// </summary>
        public override string GetPropertyError(string propertyName)
        {
            return base.GetPropertyError(propertyName);
        }

        void AddDocumentation()
        {
            // Each pair of segments is a display text and its patterns; the first pair groups
            // every supported extension.
            var filter = ComponentsStrings.FilterAllSupportedFiles + " (*.pdf,*.html,*.wav,*.mp3,*.bmp,*.png,*.gif,*.jpeg,*.jpg)|*.pdf;*.html;*.mp3;*.wav;*.bmp;*.png;*.gif;*.jpg;*.jpeg|PDF (*.pdf)|*.pdf|HTML (*.html)|*.html|MP3 (*.mp3)|*.mp3|WAV (*.wav)|*.wav|Images (*.bmp,*.png,*.gif,*.jpg,*.jpeg)|*.bmp;*.png;*.gif;*.jpg;*.jpeg";
            var files = DialogService.BrowseFile(new DialogFileSettings(ComponentsStrings.AddDocumentation, null, null, filter, Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), true));
            // A null result leaves the list unchanged.
            if (files == null) return;

            foreach (var file in files)
            {
                // Duplicates are detected by exact string comparison, so an already listed path is
                // not added twice.
                if (!DocumentationFiles.Contains(file))
                {
                    DocumentationFiles.Add(file);
                }
            }
        }

        void ClearDocumentation()
        {
            DocumentationFiles.Clear(); 
        }

        void BrowseFolder()
        {
            var filePath = DialogService.BrowseFolder(FolderName);
            // A null or empty result keeps the previous folder.
            if (!string.IsNullOrEmpty(filePath))
            {
                FolderName = filePath;
            }
        }

        void ExecuteExport()
        {
            var loadingInfo = new LoadingOperation(ComponentsStrings.Export, ComponentsStrings.Export, 1000);
            // The export runs as an operation of the loading service rather than directly inside
            // SetResult.
            LoadingService.ExecuteOperationAsync(loadingInfo, () => ExportPackageFiles());
        }

        void ExportPackageFiles()
        {
            // 0. Configure folder paths
            var folders = new WorkspacePathsProvider()
            {
                AppFolder = FolderName,
            };
            // The version folder name is "v" followed by the workspace version; for example,
            // version 2.1 gives "v2.1". The folders must be created before any of the saves below.
            folders.SetVersionFolder("v" + workspace.Info.Version);
            folders.CreateFolderStructure();

            // 1. Create commissioning file
            var stu = workspace.Save();
            var targetingInfo = WorkspaceConverter.ToCommissiongInfo(stu);

            // The file is named after the workspace, with the .stc extension.
            var scFilePath = PathUtils.Combine(folders.MemoryLayoutFolder, workspace.Name + ".stc");
            targetingInfo.Save(scFilePath);

            // 2. Export profiles
            foreach (var profileVM in Profiles.Where(item => item.Selected).ToArray())
            {
                // The item's Text is the profile name copied in the constructor, and it is used to
                // look the profile back up.
                var profile = workspace.GetProfile(profileVM.Text);
                var profileData = workspace.ExportProfile(profile);
                var fileName = PathUtils.Combine(folders.ProfilesFolder, profileData.Name + ".stprofile");
                profileData.Save(fileName, true);
            }

            // 3. Export configurations
            foreach (var configVM in Configurations.Where(item => item.Selected).ToArray())
            {
                var config = workspace.GetConfiguration(configVM.Text);
                var configData = workspace.ExportConfiguration(config);
                // Cloned configurations get the .stclone extension; every other type gets
                // .stconfiguration.
                var fileName = PathUtils.Combine(folders.ConfigurationsFolder, configData.Name + (configData.Type == ConfigurationType.Cloned ? ".stclone" : ".stconfiguration"));
                configData.Save(fileName, true);
            }

            // 4. Create localization files (I18N)
            var vmLanguages = Languages.Where(item => item.Selected).ToArray();
            // When no language is selected, no localization file is written. Otherwise all
            // selected languages go into one file named after the workspace.
            if (vmLanguages.Length > 0)
            {
                var languages = new List<LanguageData>();
                foreach (var vmLang in vmLanguages)
                {
                    var language = workspace.GetLanguage(vmLang.Text);
                    var languageData = language.Save();
                    languages.Add(languageData);
                }

                var inoutFilePath = PathUtils.Combine(folders.LocalizationsFolder, workspace.Name);
                var inout = new InternationalizationInOut(languages.ToArray());
                // The .sti18n extension is appended here to the path built without one.
                inout.Save(inoutFilePath + ".sti18n", InternationalizationInOut.Formats.I18N);
            }

            // 5. Create cloning folder and necessary parameters file
            var parametersToExport = workspace.GetParametersWithAttribute(ParameterAttributes.IsLocal).Select(item => new ParameterData(item.Name)).ToArray();
            if (parametersToExport.Length > 0)
            {
                // The names are wrapped in a ProfileData carrying the workspace info and saved as
                // Parameters.xml in the cloning folder; this is skipped when no parameter
                // qualifies.
                var profile = new ProfileData()
                {
                    Info = workspace.Info,
                    Parameters = parametersToExport
                };

                profile.Save(PathUtils.Combine(folders.CloningFolder, "Parameters.xml"), true);
            }

            // 6. Copy documentation
            foreach (var document in DocumentationFiles)
            {
                // Listed documents that no longer exist are skipped. Two documents with the same
                // file name from different folders map to the same destination path.
                if (File.Exists(document))
                {
                    var fileName = Path.GetFileName(document);
                    FileUtils.CopySafe(document, PathUtils.Combine(folders.DocumentsFolder, fileName), false);
                }
            }

            // 7. Create project info
            var infoFilePath = PathUtils.Combine(folders.VersionFolder, "project-info.xml");
            var cloudInfo = new CloudProjectInfo()
            {
                Guid = targetingInfo.Info.Guid,
                Name = targetingInfo.Info.Name,
                Version = targetingInfo.Info.Version,
            };
            cloudInfo.Save(infoFilePath);
        }

        void RemoveDocumentation(string filePath)
        {
            // Removing a path that is not in the list leaves the collection unchanged.
            DocumentationFiles.Remove(filePath); 
        }
    }
}
