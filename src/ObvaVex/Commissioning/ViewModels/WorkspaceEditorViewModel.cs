using Pribero.Compiler.DataModel;
using CsvHelper;
using CsvHelper.Configuration;
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Commissioning.Resources;
using ObvaVex.Commissioning.Utils;
using ObvaVex.Communication;
using ObvaVex.Components.Commands;
using ObvaVex.Components.Input;
using ObvaVex.Components.Resources;
using ObvaVex.Components.Services;
using ObvaVex.Components.ViewModels;
using ObvaVex.InternalErrors;
using ObvaVex.Targeting;
using ObvaVex.Targeting.BusinessModels;
using ObvaVex.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace ObvaVex.Commissioning.ViewModels
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows.Input;
    using ObvaVex.Components.Commands;
    using ObvaVex.Commissioning.BusinessModels;
    using ObvaVex.Commissioning.DataModels;
    using ObvaVex.Commissioning.Resources;
    using ObvaVex.Components.Services;
    using ObvaVex.Components.ViewModels;
    using ObvaVex.Targeting;

    /// <summary>
    /// A view model to manage a parameter work space.
    /// </summary>
    public class WorkspaceEditorViewModel : WorkspaceManagerViewModel
    {
        /// <summary>
        /// The list name regular expression
        /// </summary>
        private const string LIST_REGEX = @"^(?<name>\w+)\[(?<index>\d+)\]\.\w+$";

        /// <summary>
        /// Path of the current opened workspace file
        /// </summary>
        private string workspaceFilePath;

        /// <summary>
        /// True if the workspace is in profiling mode, false else
        /// </summary>
        private bool isProfilingMode;

        /// <summary>
        /// Add profile command
        /// </summary>
        private ICommand cmdAddProfile;

        /// <summary>
        /// Change profile cloning password command
        /// </summary>
        private ICommand cmdChangeProfileCloningPassword;

        /// <summary>
        /// Close workspace command
        /// </summary>
        private ICommand cmdCloseWorkspace;

        /// <summary>
        /// Copy profile command
        /// </summary>
        private ICommand cmdCopyProfile;

        /// <summary>
        /// Create workspace command
        /// </summary>
        private ICommand cmdCreateWorkspace;

        /// <summary>
        /// Export c.Web command
        /// </summary>
        private ICommand cmdExportCWeb;

        /// <summary>
        /// Export c.Touch command
        /// </summary>
        private ICommand cmdExportCTouch;

        /// <summary>
        /// Export documentation file command
        /// </summary>
        private ICommand cmdExportDocumentationFile;

        /// <summary>
        /// Export profile command
        /// </summary>
        private ICommand cmdExportProfile;

        /// <summary>
        /// Import profile command
        /// </summary>
        private ICommand cmdImportProfile;

        /// <summary>
        /// Import translations command
        /// </summary>
        private ICommand cmdImportTranslations;

        /// <summary>
        /// Export translations command
        /// </summary>
        private ICommand cmdExportTranslations;

        /// <summary>
        /// Export workspace command
        /// </summary>
        private ICommand cmdExportWorkspace;

        /// <summary>
        /// Open binary command
        /// </summary>
        private ICommand cmdOpenBinary;

        /// <summary>
        /// Open workspace command
        /// </summary>
        private ICommand cmdOpenWorkspace;

        /// <summary>
        /// Remove profile command
        /// </summary>
        private ICommand cmdRemoveProfile;

        /// <summary>
        /// Rename profile command
        /// </summary>
        private ICommand cmdRenameProfile;

        /// <summary>
        /// Reset profile password command
        /// </summary>
        private ICommand cmdResetProfilePassword;

        /// <summary>
        /// Reset clone password command
        /// </summary>
        private ICommand cmdResetClonePassword;

        /// <summary>
        /// Set UI profile command
        /// </summary>
        private ICommand cmdSetUIProfile;

        /// <summary>
        /// Toggle profiling mode command
        /// </summary>
        private ICommand cmdToggleProfilingMode;

        /// <summary>
        /// Update password parameters command
        /// </summary>
        private ICommand cmdUpdatePasswordParameters;

        /// <summary>
        /// Show attributes wizard command
        /// </summary>
        private ICommand cmdAttributesWizard;

        /// <summary>
        /// Gets or sets a value indicating whether the workspace is in profiling mode or not.
        /// </summary>
        /// <value><c>true</c> if the workspace is in profiling mode, <c>false</c> else.</value>
        public bool IsProfilingMode
        {
            get => this.isProfilingMode;
            set
            {
                if (this.SetProperty(ref this.isProfilingMode, value, nameof(this.IsProfilingMode)) && value)
                    this.ActiveProfile = NoProfile;
            }
        }

        /// <summary>
        /// Gets the workspace binary
        /// </summary>
        /// <value>The binary</value>
        public WorkspaceBinary Binary { get; }

        /// <summary>
        /// Gets a value indicating whether the active profile type can be changed or not.
        /// </summary>
        /// <value><c>true</c> if the active profile type can be changed, <c>false</c> else.</value>
        public bool CanChangeProfileType => this.HasActiveProfile && (Workspace.Profiles.Count(item => item.Type == ProfileType.UI) == 0 || this.ActiveProfile.Type == ProfileType.UI);

        /// <summary>
        /// Check if are there conditions to allow the user to create some workspaces
        /// </summary>
        /// <value><c>true</c> if it's possible to create a workspace, <c>false</c> if not.</value>
        public bool CanCreateWorkspace => File.Exists(PathUtils.Combine(PlatformService.ApplicationDataDirectory, ".allowNew"));

        /// <summary>
        /// Gets a value indicating whether the workspace contains a UI profile or not.
        /// </summary>
        /// <value><c>true</c> if the workspace contains a UI profile, <c>false</c> else.</value>
        public bool HasUiProfile => Workspace.Profiles.Any(item => item.Type == ProfileType.UI);

        /// <summary>
        /// True when profiles section matches
        /// </summary>
        public bool ProfilesMatch { get; private set; }

        /// <summary>
        /// True when configurations section matches
        /// </summary>
        public bool ConfigsBinMatch { get; private set; }

        /// <summary>
        /// True when texts configuration section matches
        /// </summary>
        public bool ConfigsTextMatch { get; private set; }

        /// <summary>
        /// True when descriptions section matches
        /// </summary>
        public bool DescrsMatch { get; private set; }

        /// <summary>
        /// The password parameters
        /// </summary>
        /// <value>The password parameters.</value>
        public IEnumerable<Parameter> PasswordParameters => Workspace.GetParametersWithAttribute(ParameterAttributes.Password);

        /// <summary>
        /// Gets the add profile command
        /// </summary>
        /// <value>The add profile command.</value>
        public ICommand CmdAddProfile => this.cmdAddProfile ?? (this.cmdAddProfile = new DelegateCommand(this.AddProfile));

        /// <summary>
        /// Gets the change profile cloning password command
        /// </summary>
        /// <value>The change profile cloning password command.</value>
        public ICommand CmdChangeProfileCloningPassword => this.cmdChangeProfileCloningPassword ?? (this.cmdChangeProfileCloningPassword = new DelegateCommand<Profile>(this.ChangeProfileCloningPassword));

        /// <summary>
        /// Gets the close workspace command
        /// </summary>
        /// <value>The close workspace command.</value>
        public ICommand CmdCloseWorkspace => this.cmdCloseWorkspace ?? (this.cmdCloseWorkspace = new DelegateCommand(this.CloseWorkspaceAsync));

        /// <summary>
        /// Gets the copy profile command
        /// </summary>
        /// <value>The copy profile command.</value>
        public ICommand CmdCopyProfile => this.cmdCopyProfile ?? (this.cmdCopyProfile = new DelegateCommand<Profile>(this.CopyProfile));

        /// <summary>
        /// Gets the create workspace command
        /// </summary>
        /// <value>The create workspace command.</value>
        public ICommand CmdCreateWorkspace => this.cmdCreateWorkspace ?? (this.cmdCreateWorkspace = new DelegateCommand(() => { this.CreateWorkspaceAsync(); }));

        /// <summary>
        /// Gets the export c.Web command
        /// </summary>
        /// <value>The export c.Web command.</value>
        public ICommand CmdExportCWeb => this.cmdExportCWeb ?? (this.cmdExportCWeb = new DelegateCommand(this.ExportCWeb));

        /// <summary>
        /// Gets the export c.Touch command
        /// </summary>
        /// <value>The export c.Touch command.</value>
        public ICommand CmdExportCTouch => this.cmdExportCTouch ?? (this.cmdExportCTouch = new DelegateCommand(this.ExportCTouch));

        /// <summary>
        /// Gets the export documentation file command
        /// </summary>
        /// <value>The export documentation file command.</value>
        public ICommand CmdExportDocumentationFile => this.cmdExportDocumentationFile ?? (this.cmdExportDocumentationFile = new DelegateCommand(this.ExportDocumentationFileAsync));

        /// <summary>
        /// Gets the export profile command
        /// </summary>
        /// <value>The export profile command.</value>
        public ICommand CmdExportProfile => this.cmdExportProfile ?? (this.cmdExportProfile = new DelegateCommand<Profile>(this.ExportProfile));

        /// <summary>
        /// Gets the import profile command
        /// </summary>
        /// <value>The import profile command.</value>
        public ICommand CmdImportProfile => this.cmdImportProfile ?? (this.cmdImportProfile = new DelegateCommand(this.ImportProfile));

        /// <summary>
        /// Gets the import translations command
        /// </summary>
        /// <value>The import translations command.</value>
        public ICommand CmdImportTranslations => this.cmdImportTranslations ?? (this.cmdImportTranslations = new DelegateCommand(this.ImportTranslations));

        /// <summary>
        /// Gets the export translations command
        /// </summary>
        /// <value>The export translations command.</value>
        public ICommand CmdExportTranslations => this.cmdExportTranslations ?? (this.cmdExportTranslations = new DelegateCommand(this.ExportTranslations));

        /// <summary>
        /// Gets the export workspace command
        /// </summary>
        /// <value>The export workspace command.</value>
        public ICommand CmdExportWorkspace => this.cmdExportWorkspace ?? (this.cmdExportWorkspace = new DelegateCommand(this.ExportWorkspace));

        /// <summary>
        /// Gets the open binary command
        /// </summary>
        /// <value>The open binary command.</value>
        public ICommand CmdOpenBinary => this.cmdOpenBinary ?? (this.cmdOpenBinary = new DelegateCommand(this.OpenBinary));

        /// <summary>
        /// Gets the open workspace command
        /// </summary>
        /// <value>The open workspace command.</value>
        public ICommand CmdOpenWorkspace => this.cmdOpenWorkspace ?? (this.cmdOpenWorkspace = new DelegateCommand(this.OpenWorkspace));

        /// <summary>
        /// Gets the remove profile command
        /// </summary>
        /// <value>The remove profile command.</value>
        public ICommand CmdRemoveProfile => this.cmdRemoveProfile ?? (this.cmdRemoveProfile = new DelegateCommand<Profile>(this.RemoveProfile));

        /// <summary>
        /// Gets the rename profile command
        /// </summary>
        /// <value>The rename profile command.</value>
        public ICommand CmdRenameProfile => this.cmdRenameProfile ?? (this.cmdRenameProfile = new DelegateCommand<Profile>(this.RenameProfile));

        /// <summary>
        /// Gets the reset profile password command
        /// </summary>
        /// <value>The reset profile password command.</value>
        public ICommand CmdResetProfilePassword => this.cmdResetProfilePassword ?? (this.cmdResetProfilePassword = new DelegateCommand<Profile>(this.ResetProfilePassword));

        /// <summary>
        /// Gets the reset clone password command
        /// </summary>
        /// <value>The reset clone password command.</value>
        public ICommand CmdResetClonePassword => this.cmdResetClonePassword ?? (this.cmdResetClonePassword = new DelegateCommand<Profile>(this.ResetClonePassword));

        /// <summary>
        /// Gets the set UI profile command
        /// </summary>
        /// <value>The set UI profile command.</value>
        public ICommand CmdSetUIProfile => this.cmdSetUIProfile ?? (this.cmdSetUIProfile = new DelegateCommand<Profile>(this.SetUIProfile));

        /// <summary>
        /// Gets the toggle profiling mode command
        /// </summary>
        /// <value>The toggle profiling mode command.</value>
        public ICommand CmdToggleProfilingMode => this.cmdToggleProfilingMode ?? (this.cmdToggleProfilingMode = new DelegateCommand(this.ToggleProfilingMode));

        /// <summary>
        /// Gets the update password parameters command
        /// </summary>
        /// <value>The update password parameters command.</value>
        public ICommand CmdUpdatePasswordParameters => this.cmdUpdatePasswordParameters ?? (this.cmdUpdatePasswordParameters = new DelegateCommand(() => this.OnPropertyChanged(nameof(this.PasswordParameters))));

        /// <summary>
        /// Gets the attributes wizard command
        /// </summary>
        /// <value>The attributes wizard command.</value>
        public ICommand CmdAttributesWizard => this.cmdAttributesWizard ?? (this.cmdAttributesWizard = new DelegateCommand(this.ShowAttributesWizard));

        /// <summary>
        /// List of all available languages (they can be more than return by the Workspace.Languages)
        /// </summary>
        /// <value>The languages.</value>
        public ObservableCollection<Language> Languages { get; } = new ObservableCollection<Language>();

        /// <summary>
        /// List of parameters names used to visibility
        /// </summary>
        /// <value>The visibility parameters.</value>
        public List<string> VisibilityParameters { get; private set; } = new List<string>();

        /// <summary>
        /// List of all available profiles (they can be more than return by the Workspace.Profiles)
        /// </summary>
        /// <value>The profiles.</value>
        public ObservableCollection<Profile> Profiles { get; } = new ObservableCollection<Profile>();

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkspaceEditorViewModel"/> class.
        /// </summary>
        public WorkspaceEditorViewModel()
        {
            this.Binary = new WorkspaceBinary(this.Workspace);

            // To have a fixed number of profiles matching with the number of columns in the user interface (up to 10)
            for (int index = 0; index < 10; index++)
                this.Profiles.Add(null);

            this.Workspace.Profiles.CollectionChanged += this.OnProfilesChanged;

            // To have a fixed number of languages matching with the number of columns in the user interface (up to 10)
            for (int index = 0; index < 10; index++)
                this.Languages.Add(null);

            this.Workspace.Languages.CollectionChanged += this.OnLanguagesChanged;

            this.AddKeyboardAction(InputKey.N, ModifierKey.Control, () => this.CreateWorkspaceAsync());
            this.AddKeyboardAction(InputKey.B, ModifierKey.Control, this.OpenBinary);
            this.AddKeyboardAction(InputKey.O, ModifierKey.Control, this.OpenWorkspace);
        }

        /// <summary>
        /// Add a new profile and put it in the profiles list.
        /// </summary>
        public void AddProfile()
        {
            var name = this.RequestProfileName(CommissioningStrings.NewProfile);
            if (!string.IsNullOrEmpty(name))
                this.AddProfile(name);
        }

        /// <summary>
        /// Request the profile name.
        /// </summary>
        /// <param name="requestText">The request text.</param>
        /// <returns>Null if user cancel the add/rename, the profile name entered by the user else.</returns>
        private string RequestProfileName(string requestText)
        {
            string profileName = this.GetNewProfileName();
            return base.DialogService.RequestInput(new DialogInputSettings(null, requestText, profileName, this.ValidateProfileName));
        }

        /// <summary>
        /// Add a new profile and put it in the profiles list
        /// </summary>
        /// <param name="name">The name of the profile</param>
        /// <param name="activate">True to activate it, false to don't change the active profile</param>
        /// <returns>The created profile</returns>
        public Profile AddProfile(string name, bool activate = false)
        {
            Profile profile = new Profile(new ProfileData { Name = name }, null);
            this.Workspace.AddProfile(profile);
            if (activate)
                this.ActiveProfile = profile;
            return profile;
        }

        /// <summary>
        /// Create a new workspace
        /// </summary>
        public Task CreateWorkspaceAsync()
        {
            LoadingOperation operation = new LoadingOperation(ComponentsStrings.LoadingPleaseWait, ComponentsStrings.LoadingPleaseWait, 1000, -1);
            return ProcessParametersOperationAsync(operation, () => this.CreateWorkspace(operation), WorkspaceContext.None);
        }

        /// <summary>
        /// Create a new workspace
        /// </summary>
        public void CreateWorkspace(LoadingOperation operation)
        {
            if (this.Workspace.IsOpen)
            {
                var result = base.DialogService.ShowMessage(new DialogMessageSettings(CommissioningStrings.CloseCurrentWorkspace,
                    this.Workspace.Name, DialogMessageType.Question, DialogButton.YesNo));
                if (result == DialogResult.No)
                    return;

                this.CloseWorkspace();
            }

            CreateWorkspaceViewModel model = new CreateWorkspaceViewModel();
            model.SourceFilePath = this.GetDefaultApplicationPath();
            if (string.IsNullOrEmpty(model.SourceFilePath))
                model.SelectedSource = CreateWorkspaceSource.Target;
            if (this.StandAloneEditing)
            {
                // We can only create a workspace from commissioning info file in editing mode.
                model.AvailableSources = new[] { CreateWorkspaceSource.CommissioningInfo };
                model.SelectedSource = model.AvailableSources[0];
            }
            if (model.AppearDialog() != DialogResult.Ok)
                return;

            CommissioningInfo commissioningInfo = null;
            LanguageData[] languagesData = null;

            switch (model.SelectedSource)
            {
                case CreateWorkspaceSource.Application:
                    string executablePath = model.SourceFilePath;
                    if (File.Exists(executablePath))
                    {
                        Zalmerio.CCFile.CCFileManager ccFile = new Zalmerio.CCFile.CCFileManager();
                        ccFile.ReadFile(executablePath);
                        commissioningInfo = WorkspaceBinary.GetCommissioningInfo(ccFile);
                        languagesData = WorkspaceBinary.GetLanguagesData(ccFile);
                    }
                    break;

                case CreateWorkspaceSource.CommissioningInfo:
                    string commissioningInfoFilePath = model.SourceFilePath;
                    if (File.Exists(commissioningInfoFilePath))
                    {
                        commissioningInfo = CommissioningInfo.Load(commissioningInfoFilePath);
                        string error = commissioningInfo.Validate();
                        if (!string.IsNullOrEmpty(error))
                        {
                            DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {this.Workspace.Name}:{string.Format(CommissioningStrings.STFileInvalid_0, error)}");
                            base.DialogService.ShowMessage(new DialogMessageSettings(string.Format(CommissioningStrings.STFileInvalid_0, error), this.Workspace.Name, DialogMessageType.Error, DialogButton.Ok));
                            return;
                        }
                        string languagesFilename = Path.GetFileNameWithoutExtension(commissioningInfoFilePath);

                        // If the application file exists get the languages data from it
                        var paths = Directory.GetFiles(Path.GetDirectoryName(commissioningInfoFilePath), "*.stlang");
                        if (paths != null && paths.Length > 0)
                        {
                            LanguageData data = LanguageData.Load(paths.FirstOrDefault(item => Path.GetFileNameWithoutExtension(item) == languagesFilename) ?? paths.FirstOrDefault());
                            languagesData = new[] { data };
                        }
                    }
                    break;

                case CreateWorkspaceSource.Target:
                    var runtimeTarget = TargetsManager.ActiveTarget as RuntimeTarget;
                    if (runtimeTarget != null)
                    {
                        bool connected = runtimeTarget.OnLine;
                        if (!connected)
                            // We try to connect
                            runtimeTarget.Connect();

                        if (runtimeTarget.OnLine)
                        {
                            // There is a valid data target connection.
                            commissioningInfo = RetrieveCommissioningInfo(runtimeTarget, operation);
                            languagesData = RetrieveLanguages(runtimeTarget, operation);
                        }

                        // If we start the connection to retrieve the commissioning info we have to close it.
                        if (!connected)
                            runtimeTarget.Disconnect();
                    }
                    break;
            }

            if (commissioningInfo == null)
                // Operation abort.
                return;

            WorkspaceData workspaceData = WorkspaceConverter.ToWorkspaceData(commissioningInfo, model.WorkspaceName, languagesData);
            foreach (ParameterData parameter in workspaceData.Parameters.Where(item => item.Attributes != null && item.Attributes.Contains(ParameterAttributes.Visibility) && !item.ReadOnly))
            {
                parameter.Attributes = parameter.Attributes.Concat(new[] { ParameterAttributes.WizardGroup, ParameterAttributes.WizardDescription }).ToArray();
            }

            foreach (var parameter in workspaceData.Parameters.Where(item =>
                                           item.Attributes != null && item.Attributes.Intersect(AlarmAttributes).Any()))
            {
                parameter.Attributes = parameter.Attributes.Concat(new[] { ParameterAttributes.Alarm }).ToArray();
            }

            var workspaceFilePath = model.WorkspacePath;
            Directory.CreateDirectory(Path.GetDirectoryName(model.WorkspacePath));
            workspaceData.Save(workspaceFilePath);
            this.OpenWorkspace(workspaceFilePath, operation);
        }

        /// <summary>
        /// Show a dialog to the user to open a workspace and load it.
        /// </summary>
        public void OpenWorkspace()
        {
            var paths = base.DialogService.BrowseFile(new DialogFileSettings(CommissioningStrings.OpenWorkspace, null, ".spark", CommissioningStrings.Workspace));
            if (paths == null || paths.Length == 0)
                return;

            var path = paths[0];
            if (!string.IsNullOrEmpty(path) && Path.GetExtension(path) == ".spark")
                this.OpenWorkspaceAsync(path);
        }

        /// <summary>
        /// Open a parameters work space from a file path.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        public void OpenWorkspaceAsync(string filePath)
        {
            LoadingOperation operation = new LoadingOperation(ComponentsStrings.LoadingPleaseWait, ComponentsStrings.LoadingPleaseWait, 1000, -1);
            ProcessParametersOperationAsync(operation, () => this.OpenWorkspace(filePath, operation), WorkspaceContext.None);
        }

        /// <summary>
        /// Open a parameters workspace from a file path.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        public void OpenWorkspace(string filePath, LoadingOperation operation)
        {
            // Load the parameters work space.
            WorkspaceData data = null;
            try
            {
                data = SecuredData<WorkspaceData>.Load(filePath);
            }
            catch
            {
            }
            Errs error;
            if (data != null)
            {
                this.workspaceFilePath = filePath;

                error = this.LoadWorkspace(data);
                if (error.IsOk())
                {
                    RuntimeTarget runtimeTarget = TargetsManager.ActiveTarget as RuntimeTarget;
                    if (runtimeTarget != null && runtimeTarget.OnLine)
                    {
                        if (!this.OnTargetConnected(runtimeTarget, operation))
                        {
                            this.CloseWorkspace();
                            return;
                        }
                    }

                    // Activate the profiling mode
                    this.isProfilingMode = true;
                    this.OnPropertyChanged(nameof(this.IsProfilingMode));
                    return;
                }
            }
            else
                error = Errs.PriberoParserFail;

            DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {filePath}:{string.Format(CommissioningStrings.InvalidFileType_0, error.GetDescr())}");
            base.DialogService.ShowMessage(new DialogMessageSettings(string.Format(CommissioningStrings.InvalidFileType_0, error.GetDescr()), filePath, DialogMessageType.Error, DialogButton.Ok));
        }

        /// <summary>
        /// Removes the profile.
        /// </summary>
        /// <param name="profile">The profile.</param>
        public void RemoveProfile(Profile profile)
        {
            var result = base.DialogService.ShowMessage(new DialogMessageSettings(CommissioningStrings.Remove + " '" + profile.Name + "'?", CommissioningStrings.RemoveProfile, DialogMessageType.Question, DialogButton.YesNo));
            if (result == DialogResult.Yes)
            {
                if (this.ActiveProfile == profile)
                    this.ActiveProfile = Workspace.Profiles.FirstOrDefault(item => item != profile) ?? NoProfile;
                Workspace.RemoveProfile(profile);
            }
        }

        /// <summary>
        /// Rename a profile.
        /// </summary>
        /// <param name="profile">The profile.</param>
        public void RenameProfile(Profile profile)
        {
            if (profile == null)
                return;

            string name = base.DialogService.RequestInput(new DialogInputSettings(
                                    string.Format(CommissioningStrings.RenameFormat, CommissioningStrings.Profile),
                                    CommissioningStrings.Rename,
                                    "rename.png",
                                    profile.Name,
                                    value =>
                                    {
                                        if (string.IsNullOrWhiteSpace(value))
                                            return ComponentsStrings.InvalidCharactersInName;
                                        return null;
                                    }));
            if (!string.IsNullOrEmpty(name))
                profile.Name = name;
        }

        /// <summary>
        /// Resets the profile password.
        /// </summary>
        /// <param name="profile">The profile.</param>
        public void ResetProfilePassword(Profile profile)
        {
            if (profile != null)
                profile.Password = null;
        }

        /// <summary>
        /// Resets the clone password.
        /// </summary>
        /// <param name="profile">The profile.</param>
        public void ResetClonePassword(Profile profile)
        {
            if (profile != null)
                profile.CloningPassword = null;
        }

        /// <summary>
        /// Save the current workspace.
        /// </summary>
        public override void SaveWorkspace()
        {
            if (this.Workspace.IsOpen)
            {
                this.Workspace.Save(this.workspaceFilePath, BusinessModels.Workspace.SaveTypes.LeaveUnchanged);
                // Refresh the binary (flush to disk)
                this.Binary.Save();
            }
        }

        /// <summary>
        /// Saves the current workspace on a new file.
        /// </summary>
        public override void SaveAsWorkspace()
        {
            if (this.Workspace.IsOpen)
            {
                List<Tuple<string, string>> filters = new List<Tuple<string, string>>();
                filters.Add(new Tuple<string, string>(".spark", CommissioningStrings.WorkspaceFileExtDescription));
                if (this.Workspace.Unencrypted)
                    filters.Add(new Tuple<string, string>(".spark", CommissioningStrings.WorkspaceUnencryptedFileExtDescription));

                IDialogService dialogService = base.DialogService;
                DialogFileSettings settings = new DialogFileSettings(CommissioningStrings.SaveAs, this.Workspace.Name + ".spark", ".spark", filters.ToArray(), System.IO.Path.GetDirectoryName(this.workspaceFilePath));

                string path = dialogService.SaveFile(settings);
                if (path != null)
                {
                    if (Directory.Exists(Path.GetDirectoryName(path)))
                    {
                        var saveType = settings.FilterIndex == 1 ? BusinessModels.Workspace.SaveTypes.Encrypted : BusinessModels.Workspace.SaveTypes.Unencrypted;
                        this.Workspace.Save(path, saveType);
                        this.workspaceFilePath = path;
                        // Refresh the binary (flush to disk)
                        this.Binary.Save();
                    }
                }
            }
        }

        /// <summary>
        /// Shows the attributes wizard.
        /// </summary>
        public void ShowAttributesWizard()
        {
            AttributesWizardViewModel model = new AttributesWizardViewModel(this.Workspace);
            model.AppearDialog();
        }

        /// <summary>
        /// Determines whether a parameters is allowed Editing the specified propertyName is allowed.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns><c>true</c> if the specified propertyName can be modifier, otherwise <c>false</c>.</returns>
        protected override bool CanEditParameter(Parameter parameter, string propertyName)
        {
            bool canEdit = false;
            switch (propertyName)
            {
                case nameof(Parameter.Cloneable):
                    canEdit = !parameter.ReadOnly;
                    break;

                case nameof(Parameter.ReadOnly):
                    if (this.HasActiveProfile && (!this.StandAloneEditing || this.ActiveProfile.Type != ProfileType.UI))
                        canEdit = !this.Workspace.GetParameter(parameter.Name).ReadOnly;
                    break;

                case nameof(Parameter.TagsObject):
                    canEdit = true;
                    break;

                case nameof(Parameter.UIVisibility):
                    {
                        if (this.HasActiveNotClonedConfiguration)
                        {
                            ProfileParameter profileParameter = this.Workspace.Profiles.FirstOrDefault(item => item.Type == ProfileType.UI)?.GetParameter(parameter.Name);
                            Parameter visibilityParameter = profileParameter?.VisibilityParameter;
                            if (visibilityParameter != null && visibilityParameter.HasAttribute(ParameterAttributes.Lock))
                                canEdit = true;
                        }
                        break;
                    }
                case nameof(Parameter.Visibility):
                    canEdit = this.HasActiveProfile && ((this.StandAloneEditing && this.ActiveProfile.Type != ProfileType.UI) || !this.StandAloneEditing);
                    break;

                default:
                    {
                        Match listMatch = Regex.Match(propertyName, LIST_REGEX);
                        if (listMatch.Success)
                        {
                            // Edition for a profile or language validation rule: name[x].Enabled
                            int index = int.Parse(listMatch.Groups["index"].Value);
                            if (listMatch.Groups["name"].Value == "Profiles")
                            {
                                if (!this.StandAloneEditing || parameter.Profiles[index].Profile.Type != ProfileType.UI)
                                    canEdit = true;
                            }
                            else
                            {
                                // For the moment all languages are available for any parameter, but we only allow to enable
                                // the edition if the language is defined on the workspace.
                                if (!string.IsNullOrEmpty(parameter.Languages[index].Language.Name))
                                    canEdit = true;
                            }
                        }
                        else
                        {
                            // Otherwise the default rule.
                            canEdit = base.CanEditParameter(parameter, propertyName);
                        }
                    }
                    break;
            }
            return canEdit;
        }

        /// <summary>
        /// Closes the current workspace.
        /// </summary>
        public override void CloseWorkspace()
        {
            this.VisibilityParameters?.Clear();
            this.VisibilityParameters = null;

            this.AskSaveWorkspace();
            this.IsSetTimeAvailable = false;
            this.Binary.Deinitialize();
            base.CloseWorkspace();
        }

        /// <summary>
        /// Gets the parameters manager of the workspace editor view model.
        /// </summary>
        /// <param name="context">The workspace context.</param>
        /// <returns>Null, a profile or the workspace.</returns>
        protected override IParametersManager GetParametersManager(WorkspaceContext context)
        {
            if (context == WorkspaceContext.Profiles && this.HasActiveProfile && !this.IsProfilingMode)
                return this.ActiveProfile;
            return this.Workspace;
        }

        /// <summary>
        /// Load a specific workspace.
        /// </summary>
        /// <param name="workspaceData">The workspace to load.</param>
        /// <returns>Ok if the workspace is loaded, an error code else.</returns>
        protected override Errs LoadWorkspace(WorkspaceData workspaceData)
        {
            var baseResult = base.LoadWorkspace(workspaceData);
            if (baseResult.NotOk())
                return baseResult;

            if (TargetsManager.ActiveTarget == null)
            {
                this.IsSetTimeAvailable = false;
                this.CanClone = false;
            }
            else
            {
                this.InitializeSetTime();
                this.IsSetTimeAvailable = this.IsSetTimeAvailable && TargetsManager.ActiveTarget.OnLine;
                this.CanClone = TargetsManager.ActiveTarget.OnLine;
            }

            this.VisibilityParameters = new List<string>(Workspace.Parameters.Where(item => item.DataKind.MatchWith(DataKind.Bool)).Select(item => item.Name));

            // Initialize the binary
            this.Binary.Initialize(Path.GetDirectoryName(this.workspaceFilePath));

            return Errs.Ok;
        }

        /// <summary>
        /// Called when the active profile is changed
        /// </summary>
        /// <param name="profile">The profile which is become into the active profile</param>
        protected override void OnActiveProfileChanged(Profile profile)
        {
            this.OnPropertyChanged(nameof(this.CanChangeProfileType));
            if (profile != NoProfile)
                this.IsProfilingMode = false;
            base.OnActiveProfileChanged(profile);
        }

        /// <summary>
        /// Action to execute when the active configuration changed
        /// </summary>
        /// <param name="configuration">"the new active configuration"</param>
        protected override void OnActiveConfigurationChanged(Configuration configuration)
        {
            this.CanCopyConfiguration = configuration != NoConfiguration && configuration?.Type != ConfigurationType.Cloned;
            base.OnActiveConfigurationChanged(configuration);
        }

        /// <summary>
        /// Action to execute when a parameter is modified.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="propertyName">Name of the property modified.</param>
        protected override void OnParameterChanged(Parameter parameter, string propertyName)
        {
            base.OnParameterChanged(parameter, propertyName);
            switch (propertyName)
            {
                case nameof(Parameter.ReadOnly):
                case nameof(Parameter.Visibility):
                    if (this.HasActiveProfile)
                        this.ActiveProfile.OnParameterModified((ProfileParameter)parameter);

                    if (propertyName.Equals(nameof(Parameter.Visibility)))
                        parameter.VisibilityParameter = this.Workspace.GetParameter(parameter.Visibility);
                    break;

                case nameof(Parameter.Cloneable):
                    this.Workspace.OnParameterModified(parameter);
                    break;

                case nameof(Parameter.UIVisibility):
                    {
                        var profileParameter = this.Workspace.Profiles.FirstOrDefault(item => item.Type == ProfileType.UI)?.GetParameter(parameter.Name);
                        Parameter visibilityParameter = this.Workspace.GetParameter(profileParameter?.Visibility);
                        if (visibilityParameter != null && visibilityParameter.HasAttribute(ParameterAttributes.Lock))
                        {
                            if (this.HasActiveConfiguration)
                            {
                                // Setting the configuration value of the visibility parameter
                                // if it's Lock and the configuration is ready.
                                visibilityParameter.ConfigurationValue = parameter.UIVisibility?.ToString().ToUpperInvariant();

                                this.SetConfigurationValue(this.ActiveConfiguration, visibilityParameter);
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Reaction to a target connection.
        /// </summary>
        /// <param name="target">The target connected.</param>
        /// <param name="operation">The loading operation where the action is running.</param>
        /// <returns><c>true</c> if the operation succeeds, <c>false</c> otherwise.</returns>
        protected override bool OnTargetConnected(RuntimeTarget target, LoadingOperation operation)
        {
            if (!base.OnTargetConnected(target, operation))
                return false;

            if (!Workspace.IsOpen)
                return true;

            // If there is a workspace is opened we have to check that it's really a suitable workspace for this target.
            // Retrieve the commissioning info from the target.
            CommissioningInfo commissioningInfo = this.RetrieveCommissioningInfo(target, operation);
            if (commissioningInfo == null)
            {
                DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {CommissioningStrings.Error}:{CommissioningStrings.CommissioningDataNotFoundIntoActiveTarget}");
                base.DialogService.ShowMessage(new DialogMessageSettings(CommissioningStrings.CommissioningDataNotFoundIntoActiveTarget, CommissioningStrings.Error, DialogMessageType.Error, DialogButton.Ok));
                return false;
            }

            // First full match to check if the parameters works.
            string error = this.Workspace.Match(commissioningInfo.Info, true);
            if (!string.IsNullOrEmpty(error))
            {
                DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {CommissioningStrings.Error}:{error ?? CommissioningStrings.CommissioningDataNotFoundIntoActiveTarget}");
                base.DialogService.ShowMessage(new DialogMessageSettings(error ?? CommissioningStrings.CommissioningDataNotFoundIntoActiveTarget, CommissioningStrings.Error, DialogMessageType.Error, DialogButton.Ok));
                return false;
            }

            // Second match to check if the parameters requires an update.
            error = this.Workspace.Match(commissioningInfo.Info, false);
            if (!string.IsNullOrEmpty(error))
            {
                // We can auto fix certain errors, like changes in the parameters definition.
                if (!this.CanUpdateWorkspace(commissioningInfo))
                    return false;

                LanguageData[] languagesData = this.RetrieveLanguages(target, operation);
                WorkspaceData workspaceData = WorkspaceConverter.ToWorkspaceData(commissioningInfo, this.Workspace.Name, languagesData);
                if (!this.UpdateWorkspace(workspaceData))
                    return true;

                if (this.Binary.Loaded && this.Binary.Check(this.Binary.FilePath) != null)
                    this.Binary.Deinitialize();
            }
            if (this.Workspace.Layouts.Length != commissioningInfo.Layouts.Length)
                this.Workspace.LoadLayouts(commissioningInfo.Layouts);

            UpdateBinaryCRCMatching(target);
            this.LoadParametersLayout(target, true);
            this.CanClone = true;

            return true;
        }

        private void UpdateBinaryCRCMatching(Target target)
        {
            if (this.Binary != null && this.Binary.Loaded && target != null && target.OnLine)
            {
                ProfilesMatch = Binary.CrcInfo.ProfilesCrc == TargetCommissioningCrcInfo.ProfilesCrc;
                ConfigsBinMatch = Binary.CrcInfo.BinConfigsCrc == TargetCommissioningCrcInfo.BinConfigsCrc;
                ConfigsTextMatch = Binary.CrcInfo.TextConfigsCrc == TargetCommissioningCrcInfo.TextConfigsCrc;
                DescrsMatch = Binary.CrcInfo.DescriptionsCrc == TargetCommissioningCrcInfo.DescriptionsCrc;
            }
            else
            {
                ProfilesMatch = false;
                ConfigsBinMatch = false;
                ConfigsTextMatch = false;
                DescrsMatch = false;
            }
        }

        /// <summary>
        /// Save the user specific settings.
        /// </summary>
        protected override void SaveUserSettings()
        {
            if (this.Workspace == null || !this.Workspace.IsOpen || this.workspaceFilePath == null)
                return;

            var data = this.StoreUserSettings(null);

            // Write a file with user options (c.File compatible)
            var filePath = PathUtils.Combine(
                Path.GetDirectoryName(this.workspaceFilePath),
                Path.GetFileNameWithoutExtension(workspaceFilePath) + ".user");
            if (!string.IsNullOrEmpty(filePath))
            {
                XmlUtils.ToXml(data).Save(filePath);
            }
        }

        /// <summary>
        /// Load the user specific settings.
        /// </summary>
        protected override void LoadUserSettings()
        {
            // Read a file with user options (c.File compatible)
            var filePath = PathUtils.Combine(
                Path.GetDirectoryName(this.workspaceFilePath),
                Path.GetFileNameWithoutExtension(this.workspaceFilePath) + ".user");
            this.LoadUserSettings(filePath);
        }

        /// <summary>
        /// Gets the default application path.
        /// </summary>
        /// <returns>The default application path.</returns>
        protected virtual string GetDefaultApplicationPath()
        {
            return string.Empty;
        }

        /// <summary>
        /// Determines whether [can update workspace] [the specified commissioning information].
        /// </summary>
        /// <param name="commissioningInfo">The commissioning information.</param>
        /// <returns><c>true</c> if we can update workspace, <c>false</c> otherwise.</returns>
        protected virtual bool CanUpdateWorkspace(CommissioningInfo commissioningInfo)
        {
            bool canUpdateWorkspace = commissioningInfo.Info.CanUpdateWorkspace;
            if (!canUpdateWorkspace)
            {
                DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {CommissioningStrings.Error}:{CommissioningStrings.WorkspaceDoesNotMatchWithDevice}");
                base.DialogService.ShowMessage(new DialogMessageSettings(CommissioningStrings.WorkspaceDoesNotMatchWithDevice, DialogMessageType.Warning, DialogButton.Ok));
            }
            return canUpdateWorkspace;
        }

        /// <summary>
        /// Changes the profile cloning password.
        /// </summary>
        /// <param name="profile">The profile.</param>
        private void ChangeProfileCloningPassword(Profile profile)
        {
            ChangePasswordViewModel model = new ChangePasswordViewModel(
                (oldPassword, newPassword) =>
                    {
                    if (string.IsNullOrEmpty(oldPassword))
                    {
                        if (!string.IsNullOrEmpty(profile.CloningPassword))
                            return ComponentsStrings.OldPasswordDoesNotMatch;
                    }
                    else if (HashCloningPassword(oldPassword) != profile.CloningPassword)
                        return ComponentsStrings.OldPasswordDoesNotMatch;
                    if (!string.IsNullOrEmpty(newPassword) && newPassword.Contains(" "))
                        return ComponentsStrings.PasswordContainsWrongCharacters;
                    return null;
                });

            model.DisableOldPassword = string.IsNullOrEmpty(profile.CloningPassword);

            if (model.AppearDialog() == DialogResult.Ok)
            {
                if (string.IsNullOrEmpty(model.NewPassword))
                {
                    profile.CloningPassword = null;
                    return;
                }

                profile.CloningPassword = HashCloningPassword(model.NewPassword);
            }
        }

        /// <summary>
        /// Close the workspace async.
        /// </summary>
        private void CloseWorkspaceAsync()
        {
            LoadingOperation operation = new LoadingOperation(ComponentsStrings.LoadingPleaseWait, ComponentsStrings.LoadingPleaseWait, 1000, -1);
            ProcessParametersOperationAsync(operation, this.CloseWorkspace, WorkspaceContext.None);
        }

        /// <summary>
        /// Copies the profile.
        /// </summary>
        /// <param name="profileToCopy">The profile to copy.</param>
        private void CopyProfile(Profile profileToCopy)
        {
            string newName;
            int index = 1;
            do
            {
                newName = $"{profileToCopy.Name}_{ComponentsStrings.Copy}{index++}";
            }
            while (this.Workspace.GetProfile(newName) != null);

            string name = base.DialogService.RequestInput(new DialogInputSettings(null, CommissioningStrings.NewProfile, newName, this.ValidateProfileName));

            if (string.IsNullOrEmpty(name))
                return;

            ProfileData profileData = profileToCopy.Save();
            Profile profile = new Profile(new ProfileData(name)
            {
                CloningPassword = profileData.CloningPassword,
                Parameters = profileData.Parameters,
                Password = profileData.Password
            }, this.Workspace);
            this.Workspace.AddProfile(profile);
            this.ActiveProfile = profile;
        }

        /// <summary>
        /// Imports translations.
        /// </summary>
        private void ImportTranslations()
        {
            string[] paths = base.DialogService.BrowseFile(new DialogFileSettings(CommissioningStrings.ImportTranslations, null, ".xlsx",
                new Tuple<string, string>[] { new Tuple<string, string>(".xlsx", "Excel spreadsheet"), new Tuple<string, string>(".sti18n", "I18N format") }));

            if (paths == null || paths.Length == 0)
                return;

            var path = paths[0];
            
            var i18nFile = InternationalizationInOut.Load(path);

            if (i18nFile == null)
            {
                DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {CommissioningStrings.ImportTranslations}:{CommissioningStrings.ImportTranslationsInvalidLanguageFile}");
                base.DialogService.ShowMessage(new DialogMessageSettings(CommissioningStrings.ImportTranslationsInvalidLanguageFile, CommissioningStrings.ImportTranslations, DialogMessageType.Warning, DialogButton.Ok));
                return;
            }

            string langName = "";
            if (i18nFile.Languages.Length > 0)
            {
                var availLangs = i18nFile.Languages.Where(l => l.Name != "").Select(l => l.Name).ToArray();

                string[] values = this.DialogService.SelectInput(new DialogInputSettings(CommissioningStrings.ImportTranslationsSelectLang) {
                    Title = CommissioningStrings.ImportTranslations,
                    Values = availLangs,
                    DefaultValue = availLangs.FirstOrDefault(),
                });
                if (values == null || values.Length == 0)
                    return;
                langName = values[0];
            }

            if (langName != "")
            {
                if (Workspace.GetLanguage(langName) != null)
                {
                    DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {CommissioningStrings.ImportTranslations}:{String.Format(CommissioningStrings.ImportTranslationsOverwriteExisting_0, langName)}");
                    var answer = base.DialogService.ShowMessage(new DialogMessageSettings(String.Format(CommissioningStrings.ImportTranslationsOverwriteExisting_0, langName), CommissioningStrings.ImportTranslations, DialogMessageType.Question, DialogButton.YesNo));

                    if (answer == DialogResult.No)
                        return;
                }

                Language lang = Language.Parse(i18nFile.Languages.FirstOrDefault(l => l.Name == langName));

                int strLoaded;
                string msg;
                DialogMessageType msgType;
                if (Workspace.ImportLanguage(lang, out strLoaded))
                {
                    msg = String.Format(CommissioningStrings.ImportTranslationsSuccess_0, strLoaded);
                    msgType = DialogMessageType.Information;
                }
                else
                {
                    msg = CommissioningStrings.ImportTranslationsFail;
                    msgType = DialogMessageType.Error;
                }

                base.DialogService.ShowMessage(new DialogMessageSettings(msg, CommissioningStrings.ImportTranslations, msgType, DialogButton.Ok));
            }
        }

        private void ExportTranslations()
        {
            string workspaceDir = System.IO.Path.GetDirectoryName(this.workspaceFilePath);

            string i18dFilePath = PathUtils.Combine(workspaceDir, Workspace.Name + ".xlsx");

            Directory.CreateDirectory(Path.GetDirectoryName(i18dFilePath));
            var settings = new DialogFileSettings(
                CommissioningStrings.ExportTranslations,
                i18dFilePath,
                ".xlsx",
                new Tuple<string, string>[] { new Tuple<string, string>(".xlsx", "Excel spreadsheet"), new Tuple<string, string>(".sti18n", "I18N format") });
                
            string path = base.DialogService.SaveFile(settings);

            if (path == null)
                return;

            var format = settings.FilterIndex == 1 ? InternationalizationInOut.Formats.Xlsx : InternationalizationInOut.Formats.I18n;

            var i18nFile = new InternationalizationInOut(Workspace.Languages.Select(item => item.Save()).ToArray());
            if (i18nFile.Save(path, format))
            {
                base.DialogService.ShowMessage(new DialogMessageSettings(CommissioningStrings.ExportTranslationsSuccess, CommissioningStrings.ExportTranslations, DialogMessageType.Information, DialogButton.Ok));
            }
            else
            {
                base.DialogService.ShowMessage(new DialogMessageSettings(CommissioningStrings.ExportTranslationsFail, CommissioningStrings.ExportTranslations, DialogMessageType.Error, DialogButton.Ok));
            }
        }

        private void ExportCWeb()
        {
            var filePath = this.DialogService.SaveFile(new DialogFileSettings(CommissioningStrings.ExportCWeb, System.IO.Path.ChangeExtension(workspaceFilePath, ".xml"), "*.xml", "c.Web file extension"));
            if (string.IsNullOrEmpty(filePath))
                return;

            AtviseSerializer.Serialize(this.Workspace, new[] { "NFC", "Parameters" }).Save(filePath);
        }

        private async void ExportCTouch()
        {
            int parCount = 0;
            int layoutCount = 0;

            string baseDir = base.DialogService.BrowseFolder(System.IO.Path.GetDirectoryName(this.workspaceFilePath));

            if (Directory.Exists(baseDir))
            {
                string error = string.Empty;
                var operation = new LoadingOperation(CommissioningStrings.ExportCTouchExporting, CommissioningStrings.ExportCTouch);
                await LoadingService.ExecuteOperationAsync(operation, () =>
                {
                    foreach (var layout in Workspace.Layouts)
                    {
                        if (layout.Type != CommissioningLayoutType.Menu)
                            continue;

                        string cTouchFile = PathUtils.Combine(baseDir, layout.Name + ".csv");

                        var exporter = new CTouchExporter(this.Workspace.Parameters, 1);
                        try
                        {
                            exporter.Export(layout.Parameters, cTouchFile);
                        }
                        catch (IOException)
                        {
                            error = String.Format(CommissioningStrings.ExportCTouchUnableToAccess_0, cTouchFile);
                            break;
                        }

                        int count = exporter.ExportedPars;
                        if (count > 0)
                            layoutCount++;
                        parCount += count;
                    }
                });

                string msg;
                DialogMessageType msgType = DialogMessageType.Information;
                if (error != string.Empty)
                {
                    msg = error;
                    msgType = DialogMessageType.Error;
                }
                else if (parCount > 0)
                    msg = String.Format(CommissioningStrings.ExportCTouchSuccess_0_1, parCount, layoutCount);
                else
                    msg = CommissioningStrings.ExportCTouchNothignTodo;

                base.DialogService.ShowMessage(new DialogMessageSettings(msg, CommissioningStrings.ExportCTouch, msgType, DialogButton.Ok));
            }
        }

        /// <summary>
        /// Exports the documentation file async.
        /// </summary>
        private void ExportDocumentationFileAsync()
        {
            var filePath = this.DialogService.SaveFile(new DialogFileSettings(
                CommissioningStrings.ExportValuesLog,
                Workspace.Name + "_" + ComponentsStrings.Documentation + ".csv",
                ".csv"));
            if (string.IsNullOrEmpty(filePath))
                return;

            var operation = new LoadingOperation(CommissioningStrings.ExportDocumentationFile, ComponentsStrings.Export);
            this.LoadingService.ExecuteOperationAsync(operation, () => this.ExportDocumentationFile(filePath));
        }

        /// <summary>
        /// Exports the documentation file.
        /// </summary>
        private void ExportDocumentationFile(string filePath)
        {
            var parameters = Workspace.Parameters.Where(item => !item.HasAttribute(ParameterAttributes.Alarm));
            using (StreamWriter stream = new StreamWriter(filePath, false, System.Text.Encoding.UTF8))
            {
                var config = CsvUtils.GetDefaultConfiguration();
                config.Delimiter = ";";
                using (CsvWriter writer = new CsvWriter(stream, config))
                {
                    // First row
                    writer.WriteField(ComponentsStrings.Name);
                    foreach (Language language in Workspace.Languages)
                        writer.WriteField((CommissioningStrings.Description + " " + language.Name).Trim());
                    writer.WriteField(CommissioningStrings.DefaultValue);
                    writer.WriteField(CommissioningStrings.Min);
                    writer.WriteField(CommissioningStrings.Max);
                    foreach (Configuration configuration in Workspace.Configurations)
                        writer.WriteField(configuration.Name);
                    writer.WriteField(CommissioningStrings.UoM);
                    writer.WriteField(CommissioningStrings.Tags);
                    writer.WriteField(CommissioningStrings.Profiles);
                    writer.NextRecord();

                    foreach (Parameter parameter in parameters)
                    {
                        // Name, localized descriptions
                        writer.WriteField(parameter.Name);
                        foreach (ParameterLanguage language in parameter.Languages)
                            writer.WriteField(language.Text ?? string.Empty);
                        // Localized default, min and max values
                        writer.WriteField(parameter.DefaultValue ?? string.Empty);
                        writer.WriteField(parameter.Min?.Name ?? parameter.Min?.Value ?? string.Empty);
                        writer.WriteField(parameter.Max?.Name ?? parameter.Max?.Value ?? string.Empty);
                        // Config default values
                        foreach (Configuration configuration in Workspace.Configurations)
                        {
                            ConfigurationParameter configurationParameter = configuration.GetParameter(parameter.Name);
                            writer.WriteField(configurationParameter?.Value ?? string.Empty);
                        }
                        // UoM
                        writer.WriteField(parameter.UoMSymbol ?? string.Empty);
                        // Tags
                        writer.WriteField(string.Join(", ", parameter.Tags.Select(item => item.Name)));
                        // And profile visibilities
                        writer.WriteField(string.Join(", ",
                            parameter.Profiles.Where(profile => profile.Enabled).Select(item => item.Profile.Name)));

                        writer.NextRecord();
                    }
                }
            }
        }

        /// <summary>
        /// Exports the profile.
        /// </summary>
        /// <param name="profile">The profile.</param>
        private void ExportProfile(Profile profile)
        {
            string profileDir = PathUtils.Combine(PlatformService.DocumentsDirectory, "Profiles");
            string profileFilePath = PathUtils.Combine(profileDir, profile.Name + ".stprofile");
            Directory.CreateDirectory(Path.GetDirectoryName(profileFilePath));
            string path = base.DialogService.SaveFile(new DialogFileSettings(CommissioningStrings.ExportProfile, profileFilePath, ".stprofile", CommissioningStrings.Profile));

            if (path != null)
            {
                this.Workspace.ExportProfile(profile).Save(path, true);
            }
        }

        /// <summary>
        /// Imports a profile.
        /// </summary>
        private void ImportProfile()
        {
            string[] paths = base.DialogService.BrowseFile(new DialogFileSettings(CommissioningStrings.ImportProfile, null, ".stprofile", CommissioningStrings.Profile));

            if (paths == null || paths.Length == 0)
                return;

            var path = paths[0];

            ProfileData profileData = null;
            try
            {
                profileData = SecuredData<ProfileData>.Load(path);
            }
            catch
            {
            }
            if (profileData == null)
            {
                base.DialogService.ShowMessage(new DialogMessageSettings(string.Format(CommissioningStrings.InvalidFileType_0, Errs.PriberoParserFail.GetDescr()), path, DialogMessageType.Error, DialogButton.Ok));
                return;
            }

            Profile profile = new Profile(profileData, this.Workspace);

            if (this.Workspace.GetProfile(profile.Name) != null)
            {
                string name = this.RequestProfileName(string.Format(CommissioningStrings.ProfileAlreadyExist, profile.Name));
                if (string.IsNullOrEmpty(name))
                    return;
                profile.Name = name;
            }
            this.Workspace.ImportProfile(profile);
        }

        /// <summary>
        /// Exports the workspace.
        /// </summary>
        private void ExportWorkspace()
        {
            string workspaceDir = System.IO.Path.GetDirectoryName(this.workspaceFilePath);
            ExportWorkspaceViewModel model = new ExportWorkspaceViewModel(this.Workspace, workspaceDir);
            model.AppearDialog();
        }

        /// <summary>
        /// Opens a binary.
        /// </summary>
        public void OpenBinary()
        {
            var paths = base.DialogService.BrowseFile(new DialogFileSettings(
                CommissioningStrings.Binary,
                null,
                ".bin",
                CommissioningStrings.Binary));

            if (paths == null || paths.Length == 0 || !File.Exists(paths[0]))
                return;

            this.OpenBinary(paths[0]);
        }

        private void OpenBinary(string binaryPath)
        {
            var result = this.Binary.Check(binaryPath);
            if (!string.IsNullOrEmpty(result))
            {
                DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {CommissioningStrings.Error}:{result}");
                base.DialogService.ShowMessage(new DialogMessageSettings(result, ComponentsStrings.Error, DialogMessageType.Error, DialogButton.Ok));
                return;
            }

            if (FileUtils.CopySafe(binaryPath, Binary.BaseFilePath, true))
            {
                this.Binary.Load();

                var target = TargetsManager.ActiveTarget;
                UpdateBinaryCRCMatching(target);
            }
        }

        /// <summary>
        /// Set the profile as the UI profile or remove the flag if the profile is currently the UI profile.
        /// </summary>
        /// <param name="profile">The profile</param>
        private void SetUIProfile(Profile profile)
        {
            var type = profile.Type == ProfileType.UI ? ProfileType.Standard : ProfileType.UI;
            profile.Type = type;
        }

        /// <summary>
        /// Request a change for the active workspace profile.
        /// </summary>
        private void ToggleProfilingMode()
        {
            this.IsProfilingMode = !this.IsProfilingMode;
        }

        /// <summary>
        /// Update the current workspace with a new one.
        /// </summary>
        private bool UpdateWorkspace(WorkspaceData workspaceData)
        {
            Dictionary<string, ParameterData> newParameters = new Dictionary<string, ParameterData>();
            foreach (var parameter in workspaceData.Parameters)
                newParameters.Add(parameter.Name, parameter);

            List<ParameterChangeViewModel> parameterChanges = new List<ParameterChangeViewModel>();
            foreach (var parameter in Workspace.Parameters)
            {
                if (newParameters.TryGetValue(parameter.Name, out var newParameterData))
                {
                    // Parameter already exist, check changes.
                    newParameters.Remove(parameter.Name);
                    var needsUpdate = (parameter.Data.DataKind != newParameterData.DataKind ||
                        parameter.Data.DefaultValue != newParameterData.DefaultValue ||
                        parameter.Data.Min != newParameterData.Min ||
                        parameter.Data.Max != newParameterData.Max ||
                        parameter.Data.ReadOnly != newParameterData.ReadOnly ||
                        (parameter.Data.UoM != null && !parameter.Data.UoM.Equals(newParameterData.UoM)) ||
                        (newParameterData.UoM != null && !newParameterData.UoM.Equals(parameter.Data.UoM)) ||
                        !WorkspaceConverter.HoldStoneAttributesAfterChanges(newParameterData.Attributes, parameter.Data.Attributes));

                    if (needsUpdate)
                        parameterChanges.Add(new ParameterChangeViewModel(newParameterData, ParameterChangeKind.Update));
                }
                else
                {
                    // Parameter removed.
                    parameterChanges.Add(new ParameterChangeViewModel(parameter.Data, ParameterChangeKind.Remove));
                }
            }
            // Parameters added.
            foreach (var parameter in newParameters.Values)
                parameterChanges.Add(new ParameterChangeViewModel(parameter, ParameterChangeKind.Add));

            UpdateWorkspaceViewModel model = new UpdateWorkspaceViewModel
            {
                Message = string.Format(CommissioningStrings.VersionMismatchBetweenWorspaceAndTarget, Workspace.Info.Version, workspaceData.Info.Version),
                Changes = parameterChanges.OrderBy(item => item.Parameter.Name)
            };

            if (model.AppearDialog() == DialogResult.Cancel)
                return false;

            // Remove parameters
            var removeParameters = parameterChanges.Where(item => item.Change == ParameterChangeKind.Remove).Select(item => item.Parameter).ToArray();
            foreach (var parameter in removeParameters) {
                foreach (var profile in Workspace.Profiles) {
                    profile.RemoveParameter(parameter.Name);
                }
                foreach (var configuration in Workspace.Configurations)
                    configuration.RemoveParameter(parameter.Name);
                foreach (var language in Workspace.Languages)
                    language.RemoveValue(parameter.Name);
                Workspace.RemoveParameter(parameter.Name);
            }

            // Add parameters
            var addParameters = parameterChanges.Where(item => item.Change == ParameterChangeKind.Add).Select(item => item.Parameter).ToArray();
            foreach (var parameter in addParameters)
            {
                Parameter newParameter = new Parameter(parameter);
                if (newParameter.HasAttribute(ParameterAttributes.Visibility) && !newParameter.ReadOnly)
                    newParameter.Attributes = newParameter.Attributes.Concat(new[] { ParameterAttributes.WizardGroup, ParameterAttributes.WizardDescription }).ToArray();

                if (newParameter.Attributes.Intersect(AlarmAttributes).Any())
                    newParameter.Attributes = newParameter.Attributes.Concat(new[] { ParameterAttributes.Alarm }).ToArray();

                Workspace.AddParameter(newParameter);
            }

            // Updating the attributes and the data kind of the exiting parameters
            Dictionary<Configuration, ConfigurationData> configurationsData = new Dictionary<Configuration, ConfigurationData>();
            foreach (var configuration in Workspace.Configurations)
                configurationsData[configuration] = configuration.Save();
            var updateParameters = parameterChanges.Where(item => item.Change == ParameterChangeKind.Update).Select(item => item.Parameter).ToArray();
            foreach (var parameter in updateParameters)
            {
                Parameter parameterToChange = Workspace.GetParameter(parameter.Name);
                if (parameterToChange.DataKind != parameter.DataKind)
                    parameterToChange.DataKind = parameter.DataKind;

                parameterToChange.Data.Min = parameter.Min;
                parameterToChange.Data.Max = parameter.Max;

                // min max values limits changed, use new values from worspacedata
                if (!string.Equals(parameterToChange.Min?.Name, parameter.Min, StringComparison.OrdinalIgnoreCase) || !string.Equals(parameterToChange.Max?.Name, parameter.Max, StringComparison.OrdinalIgnoreCase))
                    Workspace.SetParameterLimits(parameter);

                var oldAttributes = parameterToChange.Attributes;
                parameterToChange.Attributes = parameter.Attributes;
                foreach (ParameterAttributes attribute in WizardAttributes)
                {
                    if (oldAttributes.Contains(attribute))
                        parameterToChange.AddAttribute(attribute);
                }

                parameterToChange.DefaultValueUnion = Parameter.ParseValue(parameter.DefaultValue, parameter.DataKind);
                parameterToChange.UoM = parameter.UoM;
                parameterToChange.ISAI_UoM = parameter.ISAI_UoM == null ? (ISAI_VarUoMT?)null : (ISAI_VarUoMT)parameter.ISAI_UoM.Value;
                if (parameterToChange.ReadOnly != parameter.ReadOnly)
                {
                    parameterToChange.ReadOnly = parameter.ReadOnly;
                    if (parameterToChange.ReadOnly)
                    {
                        parameterToChange.RemoveAttribute(ParameterAttributes.WizardGroup);
                        parameterToChange.RemoveAttribute(ParameterAttributes.WizardDescription);
                    }
                }
            }

            // The added parameters get the same limits of the workspace.
            foreach (var parameter in addParameters)
                Workspace.SetParameterLimits(parameter);

            foreach (Configuration configuration in Workspace.Configurations)
            {
                foreach (ConfigurationParameter configurationParameter in configuration.Parameters)
                {
                    if (configurationParameter.Parameter.ReadOnly)
                        configuration.RemoveParameter(configurationParameter.Name);
                }

                var migratedConfigurationData = this.MigrateConfiguration(configurationsData[configuration], out DiagnosticsContainer diagnosticsContainer);

                this.ActiveConfiguration = configuration;
                foreach (var parameter in this.Workspace.Parameters)
                {
                    var parameterData = migratedConfigurationData.Parameters.FirstOrDefault(item => item.Name == parameter.Name);
                    parameter.ConfigurationValue = parameterData?.Value ?? string.Empty;
                    SetConfigurationValue(configuration, parameter);
                }
            }
            this.ActiveConfiguration = NoConfiguration;

            Workspace.LoadLayouts(workspaceData.Layouts);

            foreach (var language in workspaceData.Languages)
            {
                Language languageToChange = Workspace.GetLanguage(language.Name);
                if (languageToChange == null)
                {
                    languageToChange = Language.Parse(language);
                    if(languageToChange != null)
                        Workspace.AddLanguage(languageToChange);
                }
                else
                {
                    foreach (var value in language.Values) {
                        languageToChange.SetValue(value.Name, value.Text);
                    }
                }
            }

            HashSet<string> newAlarmList = new HashSet<string>(workspaceData.Alarms.Select(item => item.Name));

            List<string> alarmListRemove = new List<string>();
            foreach (var alarmName in Workspace.Alarms)
            {
                if (newAlarmList.Contains(alarmName))
                    newAlarmList.Remove(alarmName);
                else
                    alarmListRemove.Add(alarmName);
            }

            foreach (var alarm in alarmListRemove)
                Workspace.RemoveAlarm(alarm);

            foreach (var alarm in newAlarmList)
                Workspace.AddAlarm(alarm);


            Dictionary<string, string> newActiveAlarmList = workspaceData.AlarmsActive.ToDictionary(ai => ai.Name, ai => ai.Code);
            
            List<AlarmActive> activeAlarmListRm = new List<AlarmActive>();
            foreach (var alarm in Workspace.AlarmsActive)
            {
                if (newActiveAlarmList.Keys.Contains(alarm.Name))
                    newActiveAlarmList.Remove(alarm.Name);
                else
                    activeAlarmListRm.Add(alarm);
            }

            foreach (var alarm in activeAlarmListRm)
                Workspace.RemoveAlarmActive(alarm);

            foreach (var alarm in newActiveAlarmList)
                Workspace.AddAlarmActive(new AlarmActive() { Name = alarm.Key, Code = alarm.Value});


            this.Workspace.Info = workspaceData.Info;
            return true;
        }

        /// <summary>
        /// Validate a new profile name
        /// </summary>
        /// <param name="profileName">The profile name</param>
        /// <returns>A string representing the error in the case the name is invalid, Null or Empty else</returns>
        private string ValidateProfileName(string profileName)
        {
            if (string.IsNullOrWhiteSpace(profileName))
                return CommissioningStrings.NameCannotBeEmpty;

            if (this.Workspace.GetProfile(profileName) != null)
                return string.Format(CommissioningStrings.ProfileAlreadyExist, profileName);

            return null;
        }

        /// <summary>
        /// Gets a new default name for a profile
        /// </summary>
        /// <returns>A new default name for a profile</returns>
        private string GetNewProfileName()
        {
            string name;
            int index = 1;
            do
            {
                name = string.Format("{0}{1}", CommissioningStrings.Profile, index++);
            }
            while (this.Workspace.GetProfile(name) != null);

            return name;
        }

        /// <summary>
        /// Called when the language collection in the workspace changed
        /// </summary>
        private void OnLanguagesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            for (int index = 0; index < this.Languages.Count; index++)
                this.Languages[index] = index < this.Workspace.Languages.Count ? this.Workspace.Languages[index] : null;
        }

        /// <summary>
        /// Called when the profiles collection in the workspace changed
        /// </summary>
        private void OnProfilesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            for (int index = 0; index < this.Profiles.Count; index++)
                this.Profiles[index] = index < this.Workspace.Profiles.Count ? this.Workspace.Profiles[index] : null;

            this.OnPropertyChanged(nameof(HasUiProfile));
        }


        /// <summary>
        /// Gets the wizard attributes.
        /// </summary>
        /// <value>The wizard attributes.</value>
        private static readonly ParameterAttributes[] WizardAttributes = new[]
        {
            ParameterAttributes.WarmFix,
            ParameterAttributes.ColdFix,
            ParameterAttributes.Grouped,
            ParameterAttributes.Alarm,
            ParameterAttributes.Password,
            ParameterAttributes.WizardDescription,
            ParameterAttributes.WizardGroup,
            ParameterAttributes.Lock,
            ParameterAttributes.Bypass,
            ParameterAttributes.Subsystem
        };

        /// <summary>
        /// Alarm attribute names
        /// </summary>
        private static readonly ParameterAttributes[] AlarmAttributes = new[]
        {
            ParameterAttributes.AlarmVarManualReset,
            ParameterAttributes.AlarmVarHardStop,
            ParameterAttributes.ReadOnRestart,
            ParameterAttributes.DigitalInput,
            ParameterAttributes.Diagnostic,
        };
    }
}
