/*
 * Drives the commissioning designer's session with a connected device. When a target connects,
 * Workspace_Load gathers the device's commissioning info, OEM info, cached package content,
 * profiles and languages, merges them into a WorkspaceData, opens it, asks the user for a profile
 * and starts monitoring. Two WorkspacePathsProvider instances are pointed at the same product and
 * version during loading: Paths holds the package cache and PersonalPaths holds user files such as
 * personal and cloned configurations and settings. CloseWorkspace and OnTargetDisconnected reset
 * the per-session state, so a reconnect begins from empty. Alarm helpers build an id-to-Alarm map
 * from profile parameters and answer history and active-alarm queries from it, while alarm resets
 * and parameter writes go through SelectedParameter and CmdParameterChanged. Several virtual hooks
 * return fixed or empty results here, and derived classes may override them.
 */
using System.Linq;
using System.Collections.Generic;
using System.IO;
using System;
using System.Threading;
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Commissioning.Extensions;
using ObvaVex.Commissioning.Resources;
using ObvaVex.Commissioning.Utils;
using ObvaVex.Components.Resources;
using ObvaVex.Components.Services;
using ObvaVex.Components.Utils;
using ObvaVex.Components.ViewModels;
using ObvaVex.Targeting.BusinessModels;
using ObvaVex.InternalErrors;
using ObvaVex.Services;
using ObvaVex.Utils;

namespace ObvaVex.Commissioning.ViewModels
{
    /// <summary>
    /// Implements the required members to handle a workspace loaded for the Designer.
    /// </summary>
    public class WorkspaceDesignerViewModel : WorkspaceManagerViewModel
    {
        #region Constants

        /// <summary>
        /// Returned by GetDeviceIdiom and passed as the idiom when Workspace_Load ensures the
        /// workspace package.
        /// </summary>
        private const string DESKTOP_IDIOM = "desktop";
        /// <summary>
        /// Returned by GetCategoryTargetToDownload and passed as the download target when
        /// Workspace_Load ensures the workspace package.
        /// </summary>
        private const string CATEGORY_TARGET = "applica";
        private const string ASSOCIATION_FILE_NAME = "vars";
        private const string DEFINITION_FILE_NAME = "enums";
        private const string LABEL_FILES_SEARCH_PATTERN = "descr*.csv";

        private const string DEFAULT_LANGUAGE = "en-US";

        #endregion

        #region Attributes

        /// <summary>
        /// The target whose workspace is loaded. Workspace_Load sets it right after CloseWorkspace
        /// clears it, and the disconnect, log and monitoring steps that follow all use it.
        /// </summary>
        private RuntimeTarget currentTarget;
        /// <summary>
        /// Backing field changed through SetProperty, so bindings see the one-time switch to true
        /// after the first monitoring pass and the reset to false on close.
        /// </summary>
        private bool firstMonitoringCompleted;

        /// <summary>
        /// The parameters that control the visibility of others and whose Watch.ValueChanged this
        /// view model is subscribed to. FilterVisibleParameters unsubscribes from all of them and
        /// rebuilds the list on every call, so handlers never pile up across calls.
        /// </summary>
        private readonly List<Parameter> visibilityParameters = new List<Parameter>();

        /// <summary>
        /// Maps an alarm id to its Alarm. InitializeAlarms fills it with ids 0, 1, 2 and so on, in
        /// the order of Workspace.Alarms. The query methods below read only from this map.
        /// </summary>
        private IDictionary<int, Alarm> alarmsLogMap = new Dictionary<int, Alarm>();

        /// <summary>
        /// Configurations removed during the session. SaveWorkspace deletes their files from the
        /// personal folder, and only CloseWorkspace empties this list.
        /// </summary>
        private List<Configuration> removedConfigurations = new List<Configuration>();

        #endregion;

        #region Properties

        /// <summary>
        /// Path provider for the workspace (open documents).
        /// </summary>
        public WorkspacePathsProvider Paths { get; } = new WorkspacePathsProvider { AppFolder = CommissioningConstants.CloudCacheDir };

        /// <summary>
        /// Points at the personal folder. Workspace_Load gives it the same product path as Paths,
        /// so both resolve to the same product and version. SaveWorkspace and the user settings
        /// write here, while LoadConfigurations reads from both providers.
        /// </summary>
        public WorkspacePathsProvider PersonalPaths { get; } = new WorkspacePathsProvider { AppFolder = CommissioningConstants.PersonalDir };

        /// <summary>
        /// The manuals available for the current workspace.
        /// </summary>
        public List<Manual> Manuals { get; } = new List<Manual>();

        /// <summary>
        /// Emptied by CloseWorkspace together with the rest of the per-session state.
        /// </summary>
        public Dictionary<string, object> AtviseVars { get; } = new Dictionary<string, object>();

        /// <summary>
        /// Gets or sets if the first monitoring has been completed or not.
        /// </summary>
        public bool FirstMonitoringCompleted
        {
            get { return this.firstMonitoringCompleted;  }
            set { this.SetProperty(ref this.firstMonitoringCompleted, value); }
        }

        /// <summary>
        /// Set to true at the start of Workspace_Load and to false on close and disconnect. It is a
        /// plain property and raises no change notification.
        /// </summary>
        public bool IsConnectionAlive { get; set; }

        /// <summary>
        /// Gets or sets whether the Dynamic UI is available or not.
        /// </summary>
        public bool IsDynamicUIAvailable { get; set; }

        /// <summary>
        /// Gets or sets whether the Manuals are available or not.
        /// </summary>
        public bool IsManualAvailable { get; set; }

        /// <summary>
        /// Gets or sets whether the option to import configurations in workspace are available. 
        /// </summary>
        public bool IsConfigurationAvailable { get; set; }

        /// <summary>
        /// Gets or sets whether the "Clone preparation" panel are available. 
        /// </summary>
        public bool IsCloneAvailable { get; set; }

        /// <summary>
        /// Gets or sets the current profile's version.
        /// </summary>
        public string ProjectVersion { get; set; }

        /// <summary>
        /// Gets the information about the target OEM after the workspace loads.
        /// </summary>
        public Communication.CommMasterTypes.OemInfo TargetOemInfo { get; set; }

        /// <summary>
        /// Gets the information about the opened workspace.
        /// </summary>
        public Targeting.CommissioningInfo CurrentCommissioningInfo { get; protected set; }

        /// <summary>
        /// The merged workspace built by TryGetWorkspaceData, then completed with languages and
        /// profiles in Workspace_Load before it is opened. RetrieveLogsFromTarget does nothing
        /// while this is null.
        /// </summary>
        public WorkspaceData CurrentWorkspaceData { get; protected set; }

        /// <summary>
        /// Gets or sets the Application Info.
        /// </summary>
        public Targeting.ApplicationInfo ApplicationInfo { get; protected set; }

        /// <summary>
        /// Loaded from Paths.ManifestFilePath during Workspace_Load, and its package name is passed
        /// into the workspace data. It stays null when no manifest is found.
        /// </summary>
        public ProductManifest ProductManifest { get; set; }
        #endregion

        #region Commands

        /// <summary>
        /// Reads the VerboseDebug registry value on every access, defaulting to false, so a change
        /// in the registry takes effect without reloading.
        /// </summary>
        public bool IsVerboseEnabled
        {
            get
            {
                IoC.Instance.Resolve<IRegistryService>().TryGetValue<bool>("VerboseDebug", out var isVerboseEnabled, false);
                return isVerboseEnabled;
            }
        }
        
        private System.Windows.Input.ICommand cmdOpenDocumentFolder;
        /// <summary>
        /// The command is created on first access and reused afterwards. Executing it opens the
        /// documents folder of the cache paths.
        /// </summary>
        public System.Windows.Input.ICommand CmdOpenDocumentFolder
        {
            get
            {
                return this.cmdOpenDocumentFolder ??
                    (this.cmdOpenDocumentFolder = new ObvaVex.Components.Commands.DelegateCommand(this.OpenDocumentFolder));
            }
        }

        #endregion

        #region Private/Protected methods

        /// <summary>
        /// Resets a configuration to defaults only for parameters the maintainer may set. Each
        /// active-profile parameter that has a non-empty DefaultValue and the SettableByMaintainer
        /// attribute gets that default as its ConfigurationValue, which is then written into the
        /// configuration. Parameters without a default keep their current configuration values. The
        /// work runs inside ProcessParametersOperation with the None workspace context.
        /// </summary>
        protected override void ApplyDefaultValuesToConfiguration(Configuration configuration)
        {            
            this.ProcessParametersOperation(delegate
            {
                foreach (var parameter in this.ActiveProfile.Parameters
                    .Where(item => !string.IsNullOrEmpty(item.DefaultValue) && item.HasAttribute(Targeting.ParameterAttributes.SettableByMaintainer)))
                {
                    parameter.ConfigurationValue = parameter.DefaultValue;
                    SetConfigurationValue(configuration, parameter);
                }
            }, WorkspaceContext.None);
        }

        /// <summary>
        /// Cloned configurations are never applied. For them the method returns false and the base
        /// implementation is not reached.
        /// </summary>
        protected override bool ApplyConfiguration(Configuration configuration)
        {
            if (configuration.Type == ConfigurationType.Cloned)
            {
                return false;
            }

            return base.ApplyConfiguration(configuration);
        }

        /// <summary>
        /// The filter replaces the Parameters array on the object passed in. After this call the
        /// caller's ConfigurationData therefore also holds only the active profile's parameters.
        /// </summary>
        protected override void ExportConfiguration(ConfigurationData configurationData, string filePath)
        {
            // Only export the parameters that belong to the ActiveProfile
            configurationData.Parameters = configurationData.Parameters
                .Where(p => this.ActiveProfile.GetParameter(p.Name) != null).ToArray();

            base.ExportConfiguration(configurationData, filePath);
        }

        /// <summary>
        /// A read-only active configuration blocks edits of ConfigurationValue only; read-only
        /// means predefined, or read-only under the base rules. Other properties, and every edit
        /// made while no configuration is active, fall through to the base check.
        /// </summary>
        protected override bool CanEditParameter(Parameter parameter, string propertyName)
        {
            if (propertyName == nameof(Parameter.ConfigurationValue) && this.ActiveConfiguration != null && this.IsConfigurationReadOnly(this.ActiveConfiguration))
            {
                return false;
            }

            return base.CanEditParameter(parameter, propertyName);
        }

        /// <summary>
        /// Ends the session. The save prompt runs first, before base.CloseWorkspace; then every
        /// per-session flag, cache and object is reset. Workspace_Load calls this method before
        /// storing a new target, so each load starts from empty.
        /// </summary>
        public override void CloseWorkspace()
        {
            AskSaveWorkspace();
            // TryGetWorkspaceData sets this back to true when the next cached package contains a
            // cloning Parameters.xml.
            this.CanClone = false;

            base.CloseWorkspace();

            // Forgets the removed configurations; a file that no save has deleted yet stays on
            // disk.
            this.removedConfigurations.Clear();
            this.alarmsLogMap.Clear();
            this.IsDynamicUIAvailable = false;
            this.IsManualAvailable = false;
            this.IsConfigurationAvailable = false;
            this.IsCloneAvailable = false;
            this.Manuals.Clear();
            this.IsSetTimeAvailable = false;
            this.IsConnectionAlive = false;
            this.ProductManifest = null;
            this.ProjectVersion = null;
            // This is the same empty OEM value that OnTargetDisconnected writes.
            this.TargetOemInfo = default(Communication.CommMasterTypes.OemInfo);
            this.ApplicationInfo = null;
            this.FirstMonitoringCompleted = false;
            this.currentTarget = null;
            this.CurrentCommissioningInfo = null;
            this.CurrentWorkspaceData = null;
            this.AtviseVars.Clear();
        }

        /// <summary>
        /// Asks for a name, proposing the source name plus an underscore and the localized copy
        /// word; for a source named Line1 the proposal starts with Line1_. A null answer cancels
        /// the copy. The copy is always Personal whatever the source type, so it is editable and
        /// SaveWorkspace writes it to the personal folder as a .stconfiguration file.
        /// </summary>
        protected override void CopyConfiguration(Configuration configurationToCopy)
        {
            var name = this.RequestConfigurationName(configurationToCopy.Name + "_" + ComponentsStrings.Copy);
            if (name == null)
            {
                return;
            }

            // Save gives the serialized form whose parameter list is filtered below; the new
            // configuration keeps the source's Info.
            var data = configurationToCopy.Save();

            // Only copy the parameters that belong to the ActiveProfile to prevent corruption.
            var filteredParameters = new List<ParameterData>();
            foreach (var parameterData in data.Parameters)
            {
                if (this.ActiveProfile.GetParameter(parameterData.Name) != null)
                {
                    filteredParameters.Add(parameterData);
                }
            }

            this.AddConfiguration(name, filteredParameters, configurationToCopy.Info, ConfigurationType.Personal);
        }

        /// <summary>
        /// Copies the values of every active-profile parameter into the configuration through the
        /// base overload.
        /// </summary>
        protected override void CopyValuesToConfiguration()
        {
            CopyValuesToConfiguration(ActiveProfile.Parameters);
        }

        /// <summary>
        /// A parameter passes when it has no VisibilityParameter, or when that parameter currently
        /// holds a value whose BOOL is true. A controlling parameter that holds no value hides the
        /// parameters it controls. Survivors must also have a Watch, and the result then goes
        /// through the base filter. Example: A is controlled by V and V is false, B is uncontrolled
        /// with a Watch, and C is uncontrolled without one; only B reaches the base filter.
        /// </summary>
        protected override IEnumerable<Parameter> FilterVisibleParameters(IEnumerable<Parameter> parameters)
        {
            var ret = new List<Parameter>();

            // Unsubscribe from previous visibility parameters.
            foreach (var parameter in this.visibilityParameters)
            {
                if (parameter?.Watch != null)
                {
                    parameter.Watch.ValueChanged -= this.OnVisibilityParameterChanged;
                }
            }
            this.visibilityParameters.Clear();

            foreach (var parameter in parameters)
            {
                // The parameter is visible if it doesn't have visibility or its visibility value is true.
                if (parameter.VisibilityParameter == null || (parameter.VisibilityParameter.ValueUnion.HasValue && parameter.VisibilityParameter.ValueUnion.Value.BOOL))
                {
                    ret.Add(parameter);
                }

                // Whether a controlling parameter is added to the watch list depends on
                // Visibility, while the test above uses VisibilityParameter. It is added whether
                // or not the parameter is currently shown, so a later change of the controlling
                // value can show the parameter again.
                if (parameter.Visibility != null)
                {
                    this.visibilityParameters.Add(parameter.VisibilityParameter);
                }
            }

            // This check runs after the visibility test, so a visible parameter without a Watch is
            // still dropped.
            ret = ret.Where(item => item.Watch != null).ToList();

            // Subscribe to visibility parameters.
            foreach (var parameter in this.visibilityParameters)
            {
                if (parameter.Watch != null)
                {
                    // Each change of a controlling value calls OnVisibilityParameterChanged, which
                    // reruns ProcessParametersOperation.
                    parameter.Watch.ValueChanged += this.OnVisibilityParameterChanged;
                }
            }

            return base.FilterVisibleParameters(ret);
        }

        /// <summary>
        /// New configurations default to Personal, a type that SaveWorkspace writes to the personal
        /// folder.
        /// </summary>
        protected override ConfigurationType GetDefaultConfigurationType()
        {
            return ConfigurationType.Personal;
        }

        /// <summary>
        /// Adds the None tag first. Then, for each parameter name, it gathers the union of the tags
        /// that name carries in any workspace profile. Each tag the workspace-level parameter of
        /// that name lacks is attached, and GetOrAddTag creates the tag if needed. Example: P
        /// tagged {a} in one profile and {a, b} in another ends with a and b on the workspace
        /// parameter P. A name without tags in every profile gets no map entry, and a name with no
        /// workspace parameter is skipped.
        /// </summary>
        protected override void LoadTags()
        {
            this.GetOrAddTag(NoneText);

            var commonTagsMap = new Dictionary<string, HashSet<string>>();

            foreach (var workspaceProfile in this.Workspace.Profiles)
            {
                foreach (var profileParameter in workspaceProfile.Parameters)
                {
                    foreach (var currentTag in profileParameter.Data.Tags)
                    {
                        // A name gets its set on its first tag, and the HashSet keeps a tag seen
                        // in several profiles only once.
                        if (!commonTagsMap.Keys.Contains(profileParameter.Name))
                        {
                            commonTagsMap[profileParameter.Name] = new HashSet<string>();
                        }

                        commonTagsMap[profileParameter.Name].Add(currentTag);
                    }
                }
            }

            // Handle the parameters common to all profiles
            foreach (var item in commonTagsMap)
            {
                var parameter = this.Workspace.GetParameter(item.Key);
                if (parameter != null)
                {
                    foreach (var tag in commonTagsMap[item.Key])
                    {
                        // Avoids adding a tag the parameter already has.
                        if (!parameter.HasTag(tag))
                        {
                            ParameterTag paramTag = GetOrAddTag(tag);
                            parameter.Tags.Add(paramTag);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the workspace through the base first. A base error is returned unchanged and none
        /// of the following steps run. On success it loads the multistate definitions from the
        /// cache folder, detects the dynamic UI and the manuals, and picks the active language, in
        /// that order.
        /// </summary>
        protected override Errs LoadWorkspace(WorkspaceData workspaceData)
        {
            var err = base.LoadWorkspace(workspaceData);
            if (err.NotOk())
            {
                return err;
            }

            IoC.Instance.Resolve<Commissioning.Services.MultistateService>().Load(this.Paths.MultistateFolder);

            this.InitializeDynamicUi();
            this.InitializeManuals();
            this.InitializeLanguages();

            return Errs.Ok;
        }

        /// <summary>
        /// When the base accepts the connection, the workspace load is started asynchronously and
        /// true is returned before the load finishes.
        /// </summary>
        protected override bool OnTargetConnected(RuntimeTarget target, LoadingOperation operation)
        {
            if (base.OnTargetConnected(target, operation))
            {
                this.LoadWorkspaceFromTargetAsync(target);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Clears the device identity before closing. The workspace is closed only if it is open,
        /// and closing runs the save prompt. Then the connection is marked dead and the base
        /// finishes the disconnect.
        /// </summary>
        protected override void OnTargetDisconnected(RuntimeTarget target, LoadingOperation operation)
        {
            this.TargetOemInfo = default(Communication.CommMasterTypes.OemInfo);
            this.ProjectVersion = null;

            if (this.Workspace.IsOpen)
            {
                this.CloseWorkspace();
            }

            this.IsConnectionAlive = false;

            base.OnTargetDisconnected(target, operation);
        }

        /// <summary>
        /// Writes only when the workspace is open and modified. The files of removed configurations
        /// are deleted first. Then every Personal and Cloned configuration is written to the
        /// personal folder, named after the configuration with .stclone for Cloned and
        /// .stconfiguration otherwise, so a cloned configuration named Line1 becomes Line1.stclone.
        /// Predefined configurations are never written here.
        /// </summary>
        public override void SaveWorkspace()
        {
            if (!this.Workspace.IsOpen || !this.Workspace.IsModified)
            {
                return;
            }

            var userConfigurations = this.Workspace.Save().Configurations
                .Where(item => item.Type == ConfigurationType.Personal || item.Type == ConfigurationType.Cloned);

            var personalFolder = this.PersonalPaths.ConfigurationsFolder;
            // The folder is created before any delete or save, so the writes below have a target
            // directory.
            if (!Directory.Exists(personalFolder))
            {
                Directory.CreateDirectory(personalFolder);
            }

            // Remove configurations files.
            foreach (var configuration in removedConfigurations)
            {
                var filename = configuration.Name + (configuration.Type == ConfigurationType.Cloned ? ".stclone" : ".stconfiguration");                
                FileUtils.DeleteSafe(PathUtils.Combine(this.PersonalPaths.ConfigurationsFolder, filename));
            }

            // Store configuration files.
            foreach (var configuration in userConfigurations)
            {
                var filename = PathUtils.Combine(personalFolder, configuration.Name + (configuration.Type == ConfigurationType.Cloned ? ".stclone" : ".stconfiguration"));
                configuration.Save(filename, true);
            }
        }

        /// <summary>
        /// Sends the current UTC time together with the local time zone, using the active profile.
        /// </summary>
        public override bool SetCurrentTime()
        {
            return this.SetTime(DateTime.UtcNow, TimeZoneInfo.Local, this.ActiveProfile);
        }

        /// <summary>
        /// User settings live in settings.user under the personal version folder, the same path
        /// SaveUserSettings writes.
        /// </summary>
        protected override void LoadUserSettings()
        {
            var filePath = PathUtils.Combine(this.PersonalPaths.VersionFolder, "settings.user");
            this.LoadUserSettings(filePath);
        }

        /// <summary>
        /// Does nothing when no workspace is open. Otherwise the settings are serialized to XML,
        /// and the folder is created if needed before the file is saved.
        /// </summary>
        protected override void SaveUserSettings()
        {
            if (this.Workspace == null || !this.Workspace.IsOpen)
            {
                return;
            }
            
            var settings = this.StoreUserSettings();

            var filePath = PathUtils.Combine(this.PersonalPaths.VersionFolder, "settings.user");
            if (!string.IsNullOrEmpty(filePath))
            {
                // Save to file.
                DirectoryUtils.CreateDirIfNeeded(System.IO.Path.GetDirectoryName(filePath));
                settings.ToXml().Save(filePath);
            }
        }

        /// <summary>
        /// Predefined configurations are always read-only here, on top of the base rules.
        /// CanEditParameter relies on this to block ConfigurationValue edits.
        /// </summary>
        protected override bool IsConfigurationReadOnly(Configuration cfg)
        {
            // Readonly if its a predefined configuration
            return cfg.Type == ConfigurationType.Predefined || base.IsConfigurationReadOnly(cfg);
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Takes the same steps as OnTargetConnected, but always calls the base connection handler
        /// rather than any override of OnTargetConnected.
        /// </summary>
        protected bool OnAlneniaTargetConnected(RuntimeTarget target, LoadingOperation operation)
        {
            if (base.OnTargetConnected(target, operation))
            {
                this.LoadWorkspaceFromTargetAsync(target);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Triggered after the user has acess to the ActiveProfile (and the loading is completed).
        /// </summary>
        public virtual void OnLoadCompleted()
        {
        }

        /// <summary>
        /// After the base change, a real profile (neither null nor NoProfile) refreshes set-time
        /// availability. It enables configurations when any of its parameters is
        /// SettableByMaintainer, and cloning when any has ObserverForCloningAction. For null or
        /// NoProfile these two flags keep their previous values.
        /// </summary>
        protected override void OnActiveProfileChanged(Profile profile)
        {
            base.OnActiveProfileChanged(profile);

            if (profile != null && profile != NoProfile)
            {
                this.InitializeSetTime();

                this.IsConfigurationAvailable = profile.Parameters.Any(p => p.HasAttribute(Targeting.ParameterAttributes.SettableByMaintainer));
                this.IsCloneAvailable = profile.Parameters.Any(p => p.HasAttribute(Targeting.ParameterAttributes.ObserverForCloningAction));
            }
        }

        /// <summary>
        /// Copying is allowed only for an actual configuration that is neither Predefined nor
        /// Cloned. The flag is set before the base handler runs.
        /// </summary>
        protected override void OnActiveConfigurationChanged(Configuration configuration)
        {
            this.CanCopyConfiguration = configuration != NoConfiguration && configuration.Type != ConfigurationType.Predefined && configuration.Type != ConfigurationType.Cloned;
            base.OnActiveConfigurationChanged(configuration);
        }

        /// <summary>
        /// Lets the user pick a .stprofile file, starting in the Profiles folder under the
        /// documents directory, and loads the first selected path. A cancelled or empty selection
        /// returns null. Workspace_Load calls it only when neither the cloud nor the device
        /// supplied a profile.
        /// </summary>
        protected virtual ProfileData RetrieveProfile(CancellationToken? token = null)
        {
            var profileFolder = PathUtils.Combine(PlatformService.DocumentsDirectory, "Profiles");

            // Request profile information to the user.
            var profilePaths = this.DialogService.BrowseFile(
                new DialogFileSettings(CommissioningStrings.OpenProfile, null, ".stprofile", CommissioningStrings.Profile, profileFolder));

            if (profilePaths == null || profilePaths.Length == 0 || string.IsNullOrEmpty(profilePaths[0]))
            {
                return null;
            }

            return SecuredData<ProfileData>.Load(profilePaths[0]);
        }

        /// <summary>
        /// The configuration is recorded after the base removal, so SaveWorkspace can delete its
        /// file later.
        /// </summary>
        protected override void RemoveConfiguration(Configuration configuration)
        {
            base.RemoveConfiguration(configuration);

            this.removedConfigurations.Add(configuration);
        }

        /// <summary>
        /// With at most one profile and no password on it, returns the first profile, or null if
        /// there are none, without showing any dialog. Otherwise the login dialog lists every
        /// profile; cancelling logs and shows the denial, then returns null. A password is returned
        /// only when the chosen profile has a Password parameter, and TryAccessToProfile checks it.
        /// </summary>
        protected virtual Profile SelectProfile(out string password, CancellationToken? token = null)
        {
            password = null;

            var selectedProfile = this.Workspace.Profiles.FirstOrDefault();
            if (this.Workspace.Profiles.Count > 1 || selectedProfile?.Password != null)
            {
                // Validate profile password with user.
                var vm = new ProfileLoginViewModel
                {
                    Profiles = this.Workspace.Profiles.ToArray(),
                    Title = CommissioningStrings.ProfileSelection,
                    SelectedProfile = selectedProfile,
                };

                if (vm.AppearDialog() != DialogResult.OK)
                {
                    DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {CommissioningStrings.AccessDenied}:{CommissioningStrings.LoginCanceled}");
                    this.DialogService.ShowMessage(new DialogMessageSettings(CommissioningStrings.LoginCanceled, CommissioningStrings.AccessDenied, token: token));
                    return null;
                }

                selectedProfile = vm.SelectedProfile;
                if (selectedProfile.Password != null)
                {
                    password = vm.Password;
                }
            }

            return selectedProfile;
        }

        /// <summary>
        /// Called when the device returns no commissioning info. It only logs and shows a warning,
        /// and the caller then returns without disconnecting.
        /// </summary>
        protected virtual void UpdateFirmware()
        {
            DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {CommissioningStrings.AccessDenied}:{CommissioningStrings.UpdateFirmwareMandatory}");
            this.DialogService.ShowMessage(
                new DialogMessageSettings(CommissioningStrings.UpdateFirmwareMandatory, CommissioningStrings.AccessDenied, DialogMessageType.Warning));
        }

        /// <summary>
        /// Keeps the part of each available language before the first dash, so en-US becomes en.
        /// </summary>
        public virtual string[] GetLanguagesToDownload()
        {
            return ApplicationOptions.AvailableLanguages.Values.Select(lang => lang.Split('-').First()).ToArray();
        }

        /// <summary>
        /// These categories are passed to EnsureWorkspacePackage by Workspace_Load: cloning,
        /// configurations, i18n, profiles and the variables model.
        /// </summary>
        public virtual string[] GetCategoriesToDownload()
        {
            return new string[]
            {
                WorkspacePackageProvider.CATEGORY_CLONING,
                WorkspacePackageProvider.CATEGORY_CONFIGURATIONS,
                WorkspacePackageProvider.CATEGORY_I18N,
                WorkspacePackageProvider.CATEGORY_PROFILES,
                WorkspacePackageProvider.CATEGORY_VARIABLES_MODEL,
            };
        }

        public virtual string GetCategoryTargetToDownload()
        {
            return CATEGORY_TARGET;
        }

        public virtual string GetDeviceIdiom()
        {
            return DESKTOP_IDIOM;
        }

        /// <summary>
        /// Passed to EnsureWorkspacePackage as the environment; this implementation returns null.
        /// </summary>
        public virtual string GetEnvironment()
        {
            return null;
        }

        /// <summary>
        /// Passed to EnsureWorkspacePackage as the tenant; this implementation returns null.
        /// </summary>
        public virtual string GetTenant()
        {
            return null;
        }

        /// <summary>
        /// Passed to EnsureWorkspacePackage as the token; this implementation returns null.
        /// </summary>
        public virtual string GetToken()
        {
            return null;
        }

        /// <summary>
        /// Because this returns false, Workspace_Load continues even without a product manifest.
        /// When it returns true, a missing manifest aborts the load and disconnects.
        /// </summary>
        public virtual bool CheckPackageValidity()
        {
            return false;
        }

        /// <summary>
        /// RetrieveLogsFromTarget passes this value to RetrieveLogs as the last log date; this
        /// implementation returns 0.
        /// </summary>
        public virtual uint GetLastManagedTargetLogDate()
        {
            return 0;
        }
        
        /// <summary>
        /// Receives the logs retrieved by RetrieveLogsFromTarget together with the device serial,
        /// or 0 when the serial is unavailable. This implementation stores nothing.
        /// </summary>
        public virtual void StorePeriodicLogsOnLocalCache(
            Targeting.CommissioningInfo commissioningInfo, 
            Targeting.DataLogs.DeviceLogs deviceLogs, 
            ulong serialNumber)
        {
        }

        public virtual void ClearOldCachedLogs()
        {
        }

        /// <summary>
        /// Exports the alarm logs of the device, saved locally, sent by mail to the given receivers or shared.
        /// The designer keeps no alarm logs to export; the platforms that keep them override it.
        /// </summary>
        public virtual void ExportAlarmLogs(Mobile.ViewModels.DataModel.ExportType exportType, string receiverMails)
        {
        }

        /// <summary>
        /// Exports the logs and the information of the device as CSV files.
        /// The designer keeps no logs to export; the platforms that keep them override it.
        /// </summary>
        public virtual void ExportLogsAndInfoCSV()
        {
        }

        /// <summary>
        /// Loads the active alarms from the logs cached from the cloud.
        /// The designer caches no cloud logs; the platforms that cache them override it.
        /// </summary>
        public virtual void LoadActiveAlarmsCloud()
        {
        }

        /// <summary>
        /// Generates a default configuration name.
        /// </summary>
        /// <returns></returns>
        public virtual string GenerateDefaultConfigurationName()
        {
            return string.Empty;
        }

        /// <summary>
        /// This message is shown both when a required manifest is missing and when no source
        /// supplied a profile.
        /// </summary>
        public virtual string GetMissingContentMessage()
        {
            return CommissioningStrings.MissingDataForTargetCommunication;
        }

        /// <summary>
        /// Reads configuration files from the cache folder first and then from the personal folder,
        /// both .stconfiguration and .stclone. A missing folder adds nothing. Union removes only a
        /// path listed twice, so a name present in both folders yields two entries.
        /// </summary>
        protected virtual ConfigurationData[] LoadConfigurations()
        {
            var cfgs = new List<ConfigurationData>();
            if (Directory.Exists(this.Paths.ConfigurationsFolder))
            {
                foreach (var cfg in Directory.GetFiles(this.Paths.ConfigurationsFolder, "*.stconfiguration").Union(Directory.GetFiles(this.Paths.ConfigurationsFolder, "*.stclone")))
                {
                    cfgs.Add(SecuredData<ConfigurationData>.Load(cfg));
                }
            }

            if (Directory.Exists(this.PersonalPaths.ConfigurationsFolder))
            {
                foreach (var cfg in Directory.GetFiles(this.PersonalPaths.ConfigurationsFolder, "*.stconfiguration").Union(Directory.GetFiles(this.PersonalPaths.ConfigurationsFolder, "*.stclone")))
                {
                    var configurationData = SecuredData<ConfigurationData>.Load(cfg);
                    cfgs.Add(configurationData);
                }
            }

            return cfgs.ToArray();
        }

        /// <summary>
        /// Loads every .stprofile file in the cache profiles folder. It keeps only those whose Info
        /// GUID matches the device application, that is, those for which ProfileMatch returns null.
        /// </summary>
        protected virtual ProfileData[] LoadProfiles(Targeting.CommissioningInfo commissioningInfo)
        {
            var profiles = new List<ProfileData>();
            if (Directory.Exists(this.Paths.ProfilesFolder))
            {
                foreach (var profilePath in Directory.GetFiles(this.Paths.ProfilesFolder, "*.stprofile"))
                {
                    var profile = SecuredData<ProfileData>.Load(profilePath);
                    if (string.IsNullOrEmpty(this.ProfileMatch(profile, commissioningInfo.Info)))
                    {
                        profiles.Add(profile);
                    }                    
                }
            }
            
            return profiles.ToArray();
        }

        /// <summary>
        /// Reads only the first .sti18n file returned for the localization folder and returns all
        /// of its languages. A missing folder or file gives an empty array.
        /// </summary>
        protected virtual Targeting.LanguageData[] LoadLanguages()
        {
            var dicts = new List<Targeting.LanguageData>();
            if (Directory.Exists(this.Paths.LocalizationsFolder))
            {
                var localizationPath = Directory.GetFiles(this.Paths.LocalizationsFolder, "*.sti18n").FirstOrDefault();
                if (localizationPath != null)
                {
                    var idDict = InternationalizationData.Load(localizationPath);
                    foreach (var lang in idDict.Languages)
                    {
                        dicts.Add(lang);
                    }
                }
            }

            return dicts.ToArray();
        }

        protected override void ToggleCfgComparingMode()
        {
            ToggleCfgComparingMode(this.ActiveProfile);
        }
        #endregion

        #region IParameterExtendedManager interface

        /// <summary>
        /// Set time is available only when the monitored parameters of the active profile, those
        /// with a Watch, together carry all three attributes SetTimeParameter, SetTimeValue and
        /// SetTimeReqBit. The three may sit on different parameters. Without a real profile the
        /// flag stays false.
        /// </summary>
        protected override void InitializeSetTime()
        {
            this.IsSetTimeAvailable = false;

            if (this.ActiveProfile != null && this.ActiveProfile != NoProfile)
            {
                var attributes = this.ActiveProfile.Parameters.Where(p => p.Watch != null).SelectMany(p => p.Attributes);
                this.IsSetTimeAvailable = attributes.Contains(Targeting.ParameterAttributes.SetTimeParameter) &&
                    attributes.Contains(Targeting.ParameterAttributes.SetTimeValue) &&
                    attributes.Contains(Targeting.ParameterAttributes.SetTimeReqBit);
            }
        }

        /// <summary>
        /// Sets a new parameter's value and executes the result. 
        /// </summary>
        /// <remarks>Will not execute anything in case the value is the existing one.</remarks>
        public void SetParameterValue(Parameter parameter, string newValue)
        {
            // A null parameter or value is ignored before any work is queued. The rest runs
            // through TaskUtils.DoAction under this method's name, and ProfileParameter instances
            // are handed to the private overload.
            if (parameter == null || newValue == null)
            {
                return;
            }

            TaskUtils.DoAction(delegate
            {
                var profileParameter = parameter as ProfileParameter;
                if (profileParameter != null)
                {
                    this.SetParameterValue(profileParameter, newValue);
                    return;
                }

                // If the old value and the new one are the same, don't set the parameter.
                var oldValue = parameter.Value;

                // The value is assigned first so the parameter's own validation can report on it.
                // A non-empty error restores the old value; the value is then unchanged, so the
                // command below does not run.
                parameter.Value = newValue;
                if (!string.IsNullOrWhiteSpace(parameter.GetPropertyError(nameof(Parameter.Value))))
                {
                    parameter.Value = oldValue;
                }

                if (parameter.Value != oldValue)
                {
                    // SelectedParameter still points at this parameter afterwards, unlike in the
                    // ProfileParameter overload.
                    this.SelectedParameter = parameter;
                    this.CmdParameterChanged?.Execute(nameof(Parameter.Value));
                }

            }, nameof(this.SetParameterValue));
        }

        /// <summary>
        /// Validates the same way as the public path, but runs CmdParameterChanged whenever
        /// validation passes, even if the new value equals the old one. It then clears
        /// SelectedParameter.
        /// </summary>
        private void SetParameterValue(ProfileParameter parameter, string newValue)
        {
            var oldValue = parameter.Value;
            parameter.Value = newValue;
            if (!string.IsNullOrWhiteSpace(parameter.GetPropertyError(nameof(Parameter.Value))))
            {
                parameter.Value = oldValue;
                return;
            }

            this.SelectedParameter = parameter;
            this.CmdParameterChanged?.Execute(nameof(Parameter.Value));
            this.SelectedParameter = null;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Tries to figures out if the selected profile matches the device, retrieving its information.
        /// </summary>
        protected string ProfileMatch(ProfileData profile, Targeting.ApplicationInfo info)
        {
            // A profile matches only when it has Info and its GUID equals the application's. The
            // method returns null on a match and the localized error text otherwise, so callers
            // test for an empty result.
            if (profile.Info == null || !profile.Info.Guid.Equals(info.Guid))
            {
                return CommissioningStrings.ProfileInvalidForApplication;
            }

            return null;
        }

        /// <summary>
        /// Loops until a profile is granted or the user gives up. A profile with a Password
        /// parameter is granted only when the typed text parses to that parameter's type and equals
        /// the value read live from the device. Otherwise a wrong-password message is shown and the
        /// selection is asked again. Null is returned on cancel, when there are no profiles, or
        /// when the only profile has a password but none was entered.
        /// </summary>
        protected Profile TryAccessToProfile(CancellationToken? token = null)
        {
            Profile selectedProfile = null;

            while (selectedProfile == null)
            {
                selectedProfile = this.SelectProfile(out var password, token);

                // The user cancels the operation or the first profile has no password, so cancel operation.
                if (selectedProfile == null)
                {
                    break;
                }

                // When the operation goes back to the while and the list have one profile password, cancel operation.
                if (selectedProfile.Password != null && password == null)
                {
                    selectedProfile = null;
                    // With a single profile the loop ends here and null is returned.
                    if (this.Workspace.Profiles.Count > 1)
                    {
                        continue;
                    }

                    break;
                }

                // Validate password available.
                if (selectedProfile.Password != null)
                {
                    Targeting.ValueUnion pwdValue;
                    // ParseAndConvertValue returns error text when the input cannot be converted,
                    // and the check below then denies access.
                    var error = selectedProfile.Password.ParseAndConvertValue(password, out pwdValue);

                    // The read fails, and access is denied, when the password parameter has no
                    // Watch or the device read does not succeed.
                    var value = this.TryReadParameterValue(selectedProfile.Password);
                    if (!string.IsNullOrEmpty(error) || !value.HasValue || !value.Equals(pwdValue))
                    {
                        DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {CommissioningStrings.AccessDenied}:{CommissioningStrings.WrongPassword}");
                        this.DialogService.ShowMessage(
                            new DialogMessageSettings(CommissioningStrings.WrongPassword, CommissioningStrings.AccessDenied, token: token));
                        selectedProfile = null;
                    }
                }
            }

            return selectedProfile;
        }

        /// <summary>
        /// Tries to retrieve the configurations stored on the cache folder.
        /// </summary>
        protected WorkspaceData TryGetWorkspaceData(Targeting.CommissioningInfo commissioningInfo)
        {
            // Returns null for null info. When the cache holds a cloning Parameters.xml, cloning
            // is enabled and each commissioning parameter named in that file gets the
            // ObserverForCloningAction bit, the attribute OnActiveProfileChanged tests for
            // IsCloneAvailable. The info, the package name, the cached languages, the matching
            // cached profiles and all configurations are then converted into one WorkspaceData.
            if (commissioningInfo == null)
            {
                return null;
            }

            var parameterFilePath = PathUtils.Combine(this.Paths.CloningFolder, "Parameters.xml");
            if (Directory.Exists(this.Paths.CloningFolder) && File.Exists(parameterFilePath))
            {
                this.CanClone = true;

                var cloningFile = SecuredData<ProfileData>.Load(parameterFilePath);

                foreach (var parameterData in cloningFile.Parameters)
                {
                    var parameterInfo = commissioningInfo.GetParameter(parameterData.Name);
                    if (parameterInfo != null)
                    {
                        // The bitwise OR keeps the attributes already set and adds only this bit.
                        parameterInfo.Attributes |= (uint)Targeting.ParameterAttributes.ObserverForCloningAction;
                    }
                }
            }

            return WorkspaceConverter.ToWorkspaceData(commissioningInfo, this.ProductManifest?.PackageMeaningufulName, this.LoadLanguages(), this.LoadProfiles(commissioningInfo), this.LoadConfigurations());
        }

        /// <summary>
        /// Null means the parameter has no Watch or the read failed; a successful read always
        /// returns its value.
        /// </summary>
        protected Targeting.ValueUnion? TryReadParameterValue(Parameter parameter)
        {
            if (parameter.Watch == null)
            {
                return null;
            }

            Targeting.ValueUnion? value;
            if (parameter.Watch.Read(out value))
            {
                return value;
            }

            return null;
        }

        /// <summary>
        /// Shows step 1 of 4 and runs Workspace_Load through the loading service. The target is
        /// passed as sender, together with the same operation, so later steps update its title and
        /// message.
        /// </summary>
        protected virtual void LoadWorkspaceFromTargetAsync(RuntimeTarget target)
        {
            // Initiate the loading of the workspace.
            var operation = new ControlProgressWorkspace(CommissioningStrings.RetrieveDevInfo, string.Format(CommissioningStrings.LoadWorkspaceTitle, 1, 4), 0, -1);
            this.LoadingService.ExecuteOperationAsync(operation, () => this.Workspace_Load(target, new EventArgs<ControlProgressWorkspace>(operation)));
        }

        /// <summary>
        /// Loads the workspace of the connected target (sender), reporting the progress on the operation carried by the event.
        /// </summary>
        protected virtual void Workspace_Load(object sender, EventArgs<ControlProgressWorkspace> e)
        {
            // Runs the whole connection load in order: commissioning info, embedded profiles, OEM
            // info and product paths, package and manifest, merged workspace data, languages and
            // profiles, optional device logs, opening the workspace, the parameter layout, profile
            // access and monitoring. Progress is reported through operation as steps 2 to 4 of 4.
            // A fatal step shows a message where it has one and disconnects the target. The
            // IsConnected checks end the load quietly when the link drops partway through.
            var target = (RuntimeTarget)sender;
            var operation = e.Value;
            {
                // The token is cancelled when the connection closes or is lost, so the dialogs of
                // this load that take it receive the cancellation.
                var cts = new CancellationTokenSource();

                // Cancel pending requests when the target disconnects.
                var onDisconnectHandler = new EventHandler((sender, e) =>
                {
                    cts.Cancel();
                });

                // The handlers are attached before any step and removed in finally, so every exit
                // path, early returns included, detaches them.
                target.Master.OnConnectionClose += onDisconnectHandler;
                target.Master.OnConnectionLost += onDisconnectHandler;

                try
                {
                    // Closing first drops any previous session state before the new target is
                    // stored.
                    this.CloseWorkspace();

                    this.IsConnectionAlive = true;
                    
                    // Store target.
                    this.currentTarget = target;

                    // Retrieve the information contained in the target layout.                    
                    this.CurrentCommissioningInfo = this.RetrieveCommissioningInfo(this.currentTarget, operation);
                    // Missing commissioning info stops the load with a firmware warning, and the
                    // target stays connected.
                    if (this.CurrentCommissioningInfo == null)
                    {
                        this.UpdateFirmware();
                        return;
                    }

                    this.ApplicationInfo = this.CurrentCommissioningInfo.Info;

                    // Retrieve the profiles embedded on the device. Filter those associated to another firmware.
                    var embeddedProfiles = this.RetrieveProfiles(this.currentTarget, operation)
                        .Where(profile => string.IsNullOrEmpty(this.ProfileMatch(profile, this.CurrentCommissioningInfo.Info))).ToArray();

                    // Retrieve Managed information for off-line management.
                    object val;
                    // OEM info is needed to build the product paths. An error disconnects the
                    // target and ends the load.
                    var err = this.currentTarget.Master.GetRTOption(Communication.CommMasterTypes.RTOptions.OemInfo, out val);
                    if (!string.IsNullOrEmpty(err))
                    {                        
                        this.currentTarget.Disconnect();
                        return;
                    }

                    operation.Title = string.Format(CommissioningStrings.LoadWorkspaceTitle, 2, 4);
                    operation.Message = CommissioningStrings.CheckingCloudContent;
                    this.TargetOemInfo = (Communication.CommMasterTypes.OemInfo)val;
                    this.ProjectVersion = this.CurrentCommissioningInfo.Info.Version;

                    // The OV_ identifiers are used when valid; otherwise the OemId and MachineCode
                    // fields are used. Both providers receive the same product path.
                    var projectOemId = this.TargetOemInfo.OV_OemID.IsValid() ? this.TargetOemInfo.OV_OemID : this.TargetOemInfo.OemId;
                    //This is to provide the machine code for Master(Deprecated) firmware.
                    var machineCode = this.TargetOemInfo.OV_OemID.IsValid() ? this.TargetOemInfo.OV_MachineCode : this.TargetOemInfo.MachineCode;

                    this.Paths.SetProductPath(projectOemId, this.CurrentCommissioningInfo.Info.Guid, this.CurrentCommissioningInfo.Info.Version, machineCode);
                    this.PersonalPaths.SetProductPath(projectOemId, this.CurrentCommissioningInfo.Info.Guid, this.CurrentCommissioningInfo.Info.Version, machineCode);

                    // Download all books, docs and assets concerning to the parameters defines in the workspace, retrieving them from the API and creating the necessary folders.
                    err = WorkspacePackageProvider.EnsureWorkspacePackage(this.Paths, operation, update: false, idiom: this.GetDeviceIdiom(), target: this.GetCategoryTargetToDownload(), categories: this.GetCategoriesToDownload(), languages: this.GetLanguagesToDownload(), environment: this.GetEnvironment(), tenant: this.GetTenant(), token: this.GetToken());
                    // A package error is shown but does not stop the load, which continues with
                    // whatever the cache holds.
                    if (!string.IsNullOrEmpty(err))
                    {
                        DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {CommissioningStrings.Error}:{err}");
                        this.DialogService.ShowMessage(new DialogMessageSettings(err, ComponentsStrings.Error));
                    }

                    // The manifest is loaded after the package step, so a freshly downloaded one
                    // is picked up; the result may be null.
                    this.ProductManifest = ProductManifest.Load(this.Paths.ManifestFilePath);

                    if (this.IsVerboseEnabled && this.ProductManifest != null)
                    {
                        this.ShowDebugInfo(this.ProductManifest);
                    }

                    // CheckPackageValidity returns false here, so a missing manifest is fatal only
                    // when a derived class overrides that method.
                    if (this.CheckPackageValidity() && this.ProductManifest == null)
                    {
                        DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {CommissioningStrings.Error}:{this.GetMissingContentMessage()}");
                        this.DialogService.ShowMessage(new DialogMessageSettings(this.GetMissingContentMessage(), CommissioningStrings.Error));
                        this.currentTarget.Disconnect();
                        return;
                    }

                    // Retrieve the workspace from the cloud and merge it with the data retrieved from the target.
                    this.CurrentWorkspaceData = this.TryGetWorkspaceData(this.CurrentCommissioningInfo);
                    // Null workspace data ends the load with a download-failed message and a
                    // disconnect.
                    if (this.CurrentWorkspaceData == null)
                    {
                        DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {CommissioningStrings.DownloadFailed}");
                        this.DialogService.ShowMessage(new DialogMessageSettings(CommissioningStrings.DownloadFailed, DialogMessageType.Information));
                        this.currentTarget.Disconnect();
                        return;
                    }

                    // Check if target communication has been compromised.
                    if (!this.currentTarget.Master.IsConnected())
                    {
                        return;
                    }

                    // Load languages only if not available from the cloud
                    if (this.CurrentWorkspaceData.Languages == null || this.CurrentWorkspaceData.Languages.Length == 0)
                    {
                        // Retrieve the embedded languages.
                        var embeddedLanguages = this.RetrieveLanguages(this.currentTarget, operation);

                        // Start with an empty collection of languages.
                        var languages = new List<Targeting.LanguageData>(this.CurrentWorkspaceData.Languages ?? new Targeting.LanguageData[0]);

                        // Add the embedded languages to the workspace list if not added already.
                        foreach (var embeddedLanguage in embeddedLanguages)
                        {
                            // Names are compared exactly, and the first language with a given name
                            // is kept.
                            if (!languages.Any(item => item.Name == embeddedLanguage.Name))
                            {
                                languages.Add(embeddedLanguage);
                            }
                        }

                        this.CurrentWorkspaceData.Languages = languages.ToArray();
                    }

                    // Merge the profiles defined by the cloud with the ones embedded that might be unique to a version.
                    var profiles = new List<ProfileData>(this.CurrentWorkspaceData.Profiles);
                    foreach (var embeddedProfile in embeddedProfiles)
                    {
                        // Cloud profiles come first and win on a shared name; an embedded profile
                        // is added only when its name is new. Example: cloud {A, B} and embedded
                        // {B, C} give A and B from the cloud plus C from the device.
                        if (!profiles.Any(item => item.Name == embeddedProfile.Name))
                        {
                            profiles.Add(embeddedProfile);
                        }
                    }

                    // The file fallback runs only when neither source gave a profile. The GUID is
                    // checked again because the user can pick any file.
                    if (profiles.Count == 0)
                    {
                        // Try to retrieve it from the filesystem if there is no embedded one that match.
                        var profile = this.RetrieveProfile(cts.Token);

                        // Validate the profile is usable before trying to open it.
                        if (profile != null)
                        {
                            err = this.ProfileMatch(profile, this.CurrentCommissioningInfo.Info);
                            if (!string.IsNullOrEmpty(err))
                            {
                                DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {CommissioningStrings.Error}:{err}");
                                this.DialogService.ShowMessage(new DialogMessageSettings(err, CommissioningStrings.Error));
                                this.currentTarget.Disconnect();
                                return;
                            }

                            profiles.Add(profile);
                        }
                    }

                    // Adds a profile named ReservedPriberoProfile holding all workspace
                    // parameters. Each parameter that is SettableByOEM and not ReadOnly also gains
                    // SettableByMaintainer, the attribute that ApplyDefaultValuesToConfiguration
                    // and OnActiveProfileChanged test.
                    if (this.IsPriberoUser)
                    {
                        var profileData = new ProfileData("ReservedPriberoProfile");
                        profileData.Parameters = this.CurrentWorkspaceData.Parameters;

                        // This query is lazy and is re-evaluated for each Contains call in the
                        // loop below. The items keep SettableByOEM after being changed, so its
                        // result stays the same.
                        var filteredParameters = this.CurrentWorkspaceData.Parameters.Where(item => item.Attributes != null && item.Attributes.Contains(Targeting.ParameterAttributes.SettableByOEM) && !item.ReadOnly);
                        foreach (var item in profileData.Parameters)
                        {
                            if (filteredParameters.Contains(item))
                            {
                                item.Attributes = item.Attributes.Concat(new Targeting.ParameterAttributes[] { Targeting.ParameterAttributes.SettableByMaintainer }).ToArray();
                            }
                        }

                        profiles.Add(profileData);
                    }

                    // When no source gave a profile, the load aborts and disconnects.
                    if (profiles.Count == 0)
                    {
                        DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {CommissioningStrings.Error}:{this.GetMissingContentMessage()}");
                        this.DialogService.ShowMessage(new DialogMessageSettings(this.GetMissingContentMessage(), CommissioningStrings.Error));
                        this.currentTarget.Disconnect();
                        return;
                    }

                    this.CurrentWorkspaceData.Profiles = profiles.ToArray();

                    // Download device logs
                    IoC.Instance.Resolve<IRegistryService>().TryGetValue<bool>("LogMgmtDownloadOnConnection", out var logMgmtDownloadOnConnectionEnabled, false);
                    // Logs are downloaded only when the LogMgmtDownloadOnConnection registry value
                    // is true, default false. Otherwise the progress goes straight from step 2 to
                    // step 4.
                    if (logMgmtDownloadOnConnectionEnabled)
                    {
                        operation.Title = string.Format(CommissioningStrings.LoadWorkspaceTitle, 3, 4);
                        operation.Message = CommissioningStrings.RetrievingDeviceLogs;
                        this.RetrieveLogsFromTarget(operation);

                        // Check if target communication has been compromised.
                        if (!this.currentTarget.Master.IsConnected())
                        {
                            return;
                        }
                    }

                    operation.Title = string.Format(CommissioningStrings.LoadWorkspaceTitle, 4, 4);
                    operation.Message = CommissioningStrings.OpeningWorkspace;

                    // Start workspace.                    
                    if (this.LoadWorkspace(this.CurrentWorkspaceData).NotOk())
                    {                        
                        this.currentTarget.Disconnect();
                        return;
                    }

                    // Check if target communication has been compromised.
                    if (!this.currentTarget.Master.IsConnected())
                    {
                        return;
                    }

                    // Request layout file to device.
                    this.LoadParametersLayout(this.currentTarget, false);

                    // Retrieve Profile.
                    var selectedProfile = this.TryAccessToProfile(cts.Token);
                    // Without a granted profile the target is disconnected and the load ends.
                    if (selectedProfile == null)
                    {
                        this.currentTarget.Disconnect();
                        return;
                    }

                    this.ActiveProfile = selectedProfile;

                    // Subscribe all parameters.
                    foreach (var parameter in this.Workspace.Parameters)
                    {
                        if (parameter.Watch != null)
                        {
                            // Every workspace parameter with a Watch is monitored, not only those
                            // of the active profile.
                            parameter.Watch.IsMonitored = true;
                        }
                    }

                    // Make sure to execute this only once
                    EventHandler onFirstMonitoringCompleted = null;
                    // The handler is declared as null first so the lambda can refer to itself and
                    // unsubscribe after the first event.
                    onFirstMonitoringCompleted = (sender, eventArgs) =>
                    {
                        // Assume that setting this property to true will trigger the proper UI updates
                        this.FirstMonitoringCompleted = true;
                        this.currentTarget.Memory.FirstMonitoringCompleted -= onFirstMonitoringCompleted;
                    };

                    // The handler is subscribed before Monitoring.Start, so the first completion
                    // cannot be missed.
                    this.currentTarget.Memory.FirstMonitoringCompleted += onFirstMonitoringCompleted;

                    this.OnLoadCompleted();

                    // Initiate monitoring.
                    this.Monitoring?.Start();
                }
                catch (Exception ex)
                {
                    // An exception in any step above is logged with its stack trace. The full text
                    // is shown only in verbose mode, and the target is then disconnected.
                    DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] Error on loading workspace:{ex.Message}{Environment.NewLine}{ex.StackTrace}");
                    this.LoggerService.Error("Error on loading workspace", ex);

                    if (this.IsVerboseEnabled)
                    {
                        this.DialogService.ShowMessage(new DialogMessageSettings($"Error on loading workspace:{ex.Message}{Environment.NewLine}{ex.StackTrace}", CommissioningStrings.Error));
                    }
                    else
                    {
                        this.DialogService.ShowMessage(new DialogMessageSettings(CommissioningStrings.UnableToOpenWorkspace, CommissioningStrings.Error));
                    }                    

                    this.currentTarget.Disconnect();
                
                }
                finally
                {
                    target.Master.OnConnectionClose -= onDisconnectHandler;
                    target.Master.OnConnectionLost -= onDisconnectHandler;
                }
            }
        }

        /// <summary>
        /// Reruns ProcessParametersOperation, with no action and the None context, each time a
        /// controlling value changes.
        /// </summary>
        private void OnVisibilityParameterChanged(object sender, Targeting.BusinessModels.WatchValue e)
        {
            this.ProcessParametersOperation(null, WorkspaceContext.None);
        }

        /// <summary>
        /// The CS0618 warning is silenced only around this call.
        /// </summary>
        private void OpenDocumentFolder()
        {
#pragma warning disable CS0618
            TaskUtils.DoAction(() =>
            {
                this.PlatformService.OpenFilePath(this.Paths.DocumentsFolder);
            }, "OpenDocumentFolder");
#pragma warning restore CS0618
        }

        /// <summary>
        /// Rebuilds the alarm map from the active profile, creating one Alarm for each entry of
        /// Workspace.Alarms. Each Alarm links the profile parameters that hold that group's code,
        /// timestamp and status. The map is cleared first, so ids from an earlier build never
        /// remain.
        /// </summary>
        protected void InitializeAlarms()
        {
            this.alarmsLogMap.Clear();

            List<Parameter> profileParameters = new List<Parameter>();
            foreach (var parameter in this.ActiveProfile.Parameters)
            {
                // Only parameters flagged as alarm id, status or timestamp are candidates for the
                // groups below.
                if (parameter.Attributes.Contains(Targeting.ParameterAttributes.IsLogAlarmID)
                    || parameter.Attributes.Contains(Targeting.ParameterAttributes.IsLogAlarmStatus)
                    || parameter.Attributes.Contains(Targeting.ParameterAttributes.IsLogAlarmTimeStamp))
                {
                    profileParameters.Add(parameter);
                }
            }

            int counter = 0;

            foreach (var logAlarmGroupName in this.Workspace.Alarms)
            {
                // Each group name selects, by a case-insensitive prefix match, the first candidate
                // with each role; a role with no match stays null. Because matching is by prefix,
                // a group named Log1 also matches a parameter named Log10_ID when that parameter
                // comes first.
                var alarmLog = new Alarm
                {
                    Code = profileParameters.FirstOrDefault(
                        param => param.Attributes.Contains(Targeting.ParameterAttributes.IsLogAlarmID) 
                        && param.Name.StartsWith(logAlarmGroupName, StringComparison.OrdinalIgnoreCase)),
                    TimeStamp = profileParameters.FirstOrDefault(
                        param => param.Attributes.Contains(Targeting.ParameterAttributes.IsLogAlarmTimeStamp) 
                        && param.Name.StartsWith(logAlarmGroupName, StringComparison.OrdinalIgnoreCase)),
                    Status = profileParameters.FirstOrDefault(
                        param => param.Attributes.Contains(Targeting.ParameterAttributes.IsLogAlarmStatus) 
                        && param.Name.StartsWith(logAlarmGroupName, StringComparison.OrdinalIgnoreCase)),
                };
               // Ids are 0, 1, 2 and so on in the order of Workspace.Alarms, so an id points at
               // the same group only while that list is unchanged.
               alarmLog.Id = counter++;

               this.alarmsLogMap.Add(alarmLog.Id, alarmLog);
            }           
        }

        /// <summary>
        /// Returns the map's live value collection, which InitializeAlarms and CloseWorkspace later
        /// change.
        /// </summary>
        public IEnumerable<Alarm> GetAlarms()
        {
            return this.alarmsLogMap.Values;
        }

        /// <summary>
        /// Obtain only active alarms from the last updated register.
        /// </summary>
        /// <returns>Collection of Alarm</returns>
        public IEnumerable<Alarm> GetActiveAlarms()
        {
            // Keeps alarms whose code text is set and not zero; the text must parse as an int.
            // They are ordered newest first by timestamp value and grouped by code. A code is kept
            // only when its first entry, the latest one, has status 0; an entry without a Status
            // is dropped. Example: code 7 logged with status 0 at the later timestamp and status 1
            // at the earlier one is returned once, as the later entry.
            return this.alarmsLogMap.Values
                .Where(alarm => alarm.Code != null && !string.IsNullOrWhiteSpace(alarm.Code.Value) && (int.Parse(alarm.Code.Value) != 0))
                .OrderByDescending(alarm => alarm.TimeStamp?.Value)
                .GroupBy(alarm => alarm.Code.Value)
                .Select(g => g.FirstOrDefault().Status?.ValueUnion.Value.INT == 0 ? g.FirstOrDefault() : null)
                .Where(alarm => alarm != null)
                .ToList();
        }

        /// <summary>
        /// Gets the alarms history.
        /// </summary>    
        /// <returns>Collection of Alarm</returns>
        public IEnumerable<Alarm> GetAlarmsHistory()
        {
            // Uses the same code filter as GetActiveAlarms but keeps every entry, newest timestamp
            // first. Alarms without a TimeStamp parameter have a null key, which sorts last in
            // descending order.
            return this.alarmsLogMap.Values
                        .Where(alarm => alarm.Code != null && !string.IsNullOrWhiteSpace(alarm.Code.Value) && (int.Parse(alarm.Code.Value) != 0))
                        .OrderByDescending(alarm => alarm.TimeStamp?.Value)
                        .ToList();
        }

        /// <summary>
        /// Gets the specific alarm's log.
        /// </summary>
        /// <param name="alarmID">The alarm's ID.</param>
        /// <returns>The Collection of alarms with the given ID.</returns>
        public Alarm GetAlarmsLog(int alarmId)
        {
            // Throws KeyNotFoundException for an unknown id; TryGetAlarmsLog is the form that does
            // not throw.
            return this.alarmsLogMap[alarmId];
        }

        /// <summary>
        /// Try Gets the specific alarm's log notifying if the alarmId exists.
        /// </summary>
        /// <param name="alarmID">The alarm's ID.</param>
        /// <returns>If the operation has succeeded or not.</returns>
        public bool TryGetAlarmsLog(int alarmId, out Alarm alarm)
        {
            return this.alarmsLogMap.TryGetValue(alarmId, out alarm);
        }

        /// <summary>
        /// Resets the alarms in the target and local collection of alarms.
        /// </summary>
        public void ResetAlarms()
        {
            // Takes the first active-profile parameter with AlarmResetVar, writes true to it and
            // runs CmdParameterChanged while it is selected. Without such a parameter nothing
            // happens. alarmsLogMap is not changed here.
            var parameter = this.ActiveProfile.Parameters.FirstOrDefault(p => p.HasAttribute(Targeting.ParameterAttributes.AlarmResetVar));
            if (parameter == null)
            {
                return;
            }

            var previousParameter = this.SelectedParameter;
            this.SelectedParameter = parameter;
            // The boolean true is converted to text in the parameter's DataKind before it is
            // written.
            this.SelectedParameter.Value = new Targeting.ValueUnion(true).ToText(this.SelectedParameter.DataKind);
            this.CmdParameterChanged?.Execute(nameof(Parameter.Value));
            // The previous selection is restored, so the caller's SelectedParameter is unaffected.
            this.SelectedParameter = previousParameter;
        }
       
        /// <summary>
        /// Resets an specific alarm in the target.    
        /// </summary>
        /// <param name="ID">The alarm's ID.</param>
        public void ResetAlarm(int ID)
        {
        }

        /// <summary>
        /// Wipes the alarms history in the target and the local collection of alarms.
        /// </summary>
        public void WipeHistory()
        {
            // Follows the same sequence as ResetAlarms using the EraseLogAlarms parameter;
            // alarmsLogMap is not changed here.
            var parameter = this.ActiveProfile.Parameters.FirstOrDefault(p => p.HasAttribute(Targeting.ParameterAttributes.EraseLogAlarms));
            if (parameter == null)
            {
                return;
            }

            var previousParameter = this.SelectedParameter;
            this.SelectedParameter = parameter;
            this.SelectedParameter.Value = new Targeting.ValueUnion(true).ToText(this.SelectedParameter.DataKind);
            this.CmdParameterChanged?.Execute(nameof(Parameter.Value));
            this.SelectedParameter = previousParameter;
        }

        /// <summary>
        /// Retrieves the device logs from the target.
        /// </summary>
        /// <param name="operation">The loading operation.</param>
        public void RetrieveLogsFromTarget(LoadingOperation operation)
        {
            // Needs both the commissioning info and the workspace data, so Workspace_Load calls it
            // only after both are set. It passes GetLastManagedTargetLogDate to RetrieveLogs. On
            // success with logs returned, it marks the position as unknown, caches the logs with
            // the workspace languages and the target name, and hands them to
            // StorePeriodicLogsOnLocalCache. An error produces no message.
            if (this.CurrentCommissioningInfo == null || this.CurrentWorkspaceData == null)
            {
                return;
            }

            // Download logs.
            var lastDate = this.GetLastManagedTargetLogDate();
            var err = this.currentTarget.RetrieveLogs(this.CurrentCommissioningInfo, true, lastDate, operation, out var deviceLogs);
            if (string.IsNullOrWhiteSpace(err) && deviceLogs != null)
            {
                deviceLogs.Geolocation = GeolocationPosition.Unknown;
                deviceLogs.CacheCloudLogsInfo(this.CurrentCommissioningInfo, this.CurrentWorkspaceData.Languages, name: this.currentTarget.Name); // serial number will be added during download if possible

                // The serial is the device id, or 0 when the target or its master is null.
                this.StorePeriodicLogsOnLocalCache(this.CurrentCommissioningInfo, deviceLogs, this.currentTarget?.Master?.DeviceID.ID ?? 0);
            }            
        }

        /// <summary>
        /// Builds a text with the manifest's coordinates. When OemID and ProjectID are both set, it
        /// adds the subfolder names of the first version folder under the cache product folder. The
        /// text is logged and shown in an information dialog.
        /// </summary>
        public void ShowDebugInfo(ProductManifest productManifest)
        {
            //Target Info
            var managedInfo = Environment.NewLine +
                Environment.NewLine +
                "CONTENT MANAGER COORDINATES" + Environment.NewLine +
                "MachineCode: " + productManifest.MachineCode + Environment.NewLine +
                "OemID: " + productManifest.OemID + Environment.NewLine +
                "PackageMeaningufulName: " + productManifest.PackageMeaningufulName + Environment.NewLine +
                "PackageRevision: " + productManifest.PackageRevision + Environment.NewLine +
                "ProjectID: " + productManifest.ProjectID + Environment.NewLine +
                "ProjectVersion: " + productManifest.ProjectVersion;

            var packageContent = string.Empty;

            //If manifest is found cache folder contents for Target will be checked
            if (!string.IsNullOrWhiteSpace(productManifest.OemID) && !string.IsNullOrWhiteSpace(productManifest.ProjectID))
            {
                // For OemID O1 and ProjectID P2 the folder is the cloud cache directory followed
                // by /O1-P2.
                var productFolder = CommissioningConstants.CloudCacheDir + "/" + productManifest.OemID + "-" + productManifest.ProjectID;
                // Only the first subfolder returned is listed, whichever version it holds.
                var versionFolder = Directory.Exists(productFolder) ? Directory.GetDirectories(productFolder).FirstOrDefault() : null;
                List<string> subdirectoryEntries = versionFolder != null
                    ? Directory.GetDirectories(versionFolder).Select((directory) => { return new DirectoryInfo(directory).Name; }).ToList()
                    : new List<string>();

                packageContent = Environment.NewLine +
                    Environment.NewLine +
                    "PACK CONTENTS" + Environment.NewLine +
                    string.Join(Environment.NewLine, subdirectoryEntries) +
                    Environment.NewLine + Environment.NewLine;
            }

            var content = managedInfo + packageContent;
            DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] Diagnosis: packet info:{content}");

            // The dialog service is resolved from IoC here instead of using this.DialogService.
            var dialogService = IoC.Instance.Resolve<IDialogService>();

            dialogService.ShowMessage(new DialogMessageSettings(content, "Diagnosis: packet info", DialogMessageType.Information));
        }

        #endregion

        #region External documents

        /// <summary>
        /// Collects every PDF, and every file whose name ends in index.htm, anywhere under the
        /// documents folder. A PDF is named by its file name without extension; an HTML manual is
        /// named after, and points to, its containing folder. IsManualAvailable is false when the
        /// folder is missing or holds neither kind.
        /// </summary>
        public void InitializeManuals()
        {
            if (!Directory.Exists(this.Paths.DocumentsFolder))
            {
                this.IsManualAvailable = false;
                return;
            }

            string[] documentPaths = Directory.GetFiles(this.Paths.DocumentsFolder, "*.pdf", SearchOption.AllDirectories);
            string[] htmlPaths = Directory.GetFiles(this.Paths.DocumentsFolder, "*index.htm", SearchOption.AllDirectories);

            if (documentPaths.Count() == 0 && htmlPaths.Count() == 0)
            {
                this.IsManualAvailable = false;
                return;
            }

            // The list is rebuilt only when at least one document exists; the early returns above
            // leave it as it was.
            this.Manuals.Clear();
            foreach (var path in documentPaths)
            {
                var pathName = Path.GetFileNameWithoutExtension(path);
                this.Manuals.Add(new Manual { Name = pathName, Path = path, Type = Manual.ManualType.PDF });
            }

            foreach (var path in htmlPaths)
            {
                var directoryName = Path.GetDirectoryName(path);
                var dirName = Path.GetFileName(directoryName);
                this.Manuals.Add(new Manual { Name = dirName, Path = directoryName, Type = Manual.ManualType.HTML });
            }

            this.IsManualAvailable = this.Manuals.Count > 0;
        }

        #endregion

        #region Dynamic UI

        /// <summary>
        /// Marks the dynamic UI available when index.htm exists in the folder from
        /// GetCurrentUIFolderPath. This method never sets the flag to false; CloseWorkspace does.
        /// </summary>
        protected void InitializeDynamicUi()
        {
            var indexPath = File.Exists(PathUtils.Combine(GetCurrentUIFolderPath(),"index.htm"));
            
            if (indexPath)
            {
                this.IsDynamicUIAvailable = true;
            }
        }
        
        /// <summary>
        /// Returns the desktop UI folder of the cache paths, and derived classes may return another
        /// folder.
        /// </summary>
        public virtual string GetCurrentUIFolderPath()
        {
            return Paths.UIDesktopFolder;
        }
        #endregion

        #region Languages

        /// <summary>
        /// Picks the workspace language whose name equals the UI culture's two-letter code in upper
        /// case, so an Italian culture gives IT. Otherwise it falls back to the first workspace
        /// language, or null when there are none.
        /// </summary>
        protected void InitializeLanguages()
        {
            this.ActiveLanguage =
                this.Workspace.GetLanguage(System.Globalization.CultureInfo.DefaultThreadCurrentUICulture.TwoLetterISOLanguageName.ToUpperInvariant()) ??
                this.Workspace.Languages.FirstOrDefault();
        }
        #endregion
    }
}
