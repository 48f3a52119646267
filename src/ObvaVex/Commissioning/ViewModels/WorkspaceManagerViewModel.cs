/*
 * Serves as the abstract base view-model that binds a commissioning workspace to the UI and to a
 * connected device. Changes to the active configuration, profile, language, tags or context all
 * pass through ProcessParametersOperation. That method runs the change under a lock with list
 * notifications paused, then rebuilds VisibleParameters from the current parameters manager.
 * Target connect and disconnect messages start and stop a background status poll, create or drop
 * parameter watches and refresh device info. Writes to the device go through ConfigurationManager
 * inside DoActionSuspendingMonitoring and are gated by OnApplyConfigurationProcess, while derived
 * classes supply saving, user settings and the parameters manager for each context.
 */
using CsvHelper;
using CsvHelper.Configuration;
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Commissioning.Resources;
using ObvaVex.Commissioning.Utils;
using ObvaVex.Communication;
using ObvaVex.Communication.CommMasterTypes;
using ObvaVex.Components;
using ObvaVex.Components.Collections;
using ObvaVex.Components.Commands;
using ObvaVex.Components.Entities;
using ObvaVex.Components.Input;
using ObvaVex.Components.Resources;
using ObvaVex.Components.Services;
using ObvaVex.Components.Utils;
using ObvaVex.Components.ViewModels;
using ObvaVex.Data;
using ObvaVex.InternalErrors;
using ObvaVex.Services;
using ObvaVex.Targeting;
using ObvaVex.Targeting.BusinessModels;
using ObvaVex.Targeting.Messages;
using ObvaVex.Targeting.Resources;
using ObvaVex.Targeting.Services;
using ObvaVex.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace ObvaVex.Commissioning.ViewModels
{
    public abstract partial class WorkspaceManagerViewModel : BaseNavigableViewModel
    {
        #region Data Members

        public const string Id = nameof(WorkspaceManagerViewModel);
        /// <summary>
        /// Display name of the NoConfiguration and NoProfile placeholders; FilterVisibleParameters
        /// also treats an available tag with this name as the one that matches parameters having no
        /// tags at all.
        /// </summary>
        public const string NoneText = "(None)";

        /// <summary>
        /// Cancels the polling loop started by StartDeviceStatusTask; a new source is created each
        /// time a poll is started.
        /// </summary>
        private CancellationTokenSource deviceStatusToken;
        /// <summary>
        /// Non-null while a status poll is considered active; StartDeviceStatusTask starts nothing
        /// while it is set, and only StopDeviceStatusTask clears it.
        /// </summary>
        private Task deviceStatusTask;
        /// <summary>
        /// Manager whose parameters were last shown, chosen at the end of each outermost
        /// ProcessParametersOperation; only its ParametersChanged event is subscribed, and
        /// SetConfigurationValue searches its parameters for linked limits.
        /// </summary>
        private IParametersManager parametersManager;

        /// <summary>
        /// Chart parameter names loaded from user settings and rewritten whenever the chart list
        /// changes; InitChartsParameters uses them to rebuild the chart watches after a connection.
        /// </summary>
        protected WorkspaceUserOptionsData.ChartsUserOptionsData.ChartParameter[] chartParameters;
        /// <summary>
        /// Set once InitChartsParameters has run for the current connection; OnTargetDisconnected
        /// resets it so the next connection rebuilds the charts.
        /// </summary>
        protected bool chartParametersInialized = false;

        #endregion

        #region Properties

        #region Properties -> Workspace

        /// <summary>
        /// Shared placeholder objects for every instance; HasActiveConfiguration and
        /// HasActiveProfile compare against them by reference, so a different object that merely
        /// carries the NoneText name still counts as active.
        /// </summary>
        public static Configuration NoConfiguration { get; } = new Configuration(new ConfigurationData(NoneText), null);
        public static Profile NoProfile { get; } = new Profile(new ProfileData(NoneText), null);

        /// <summary>
        /// Setting a new configuration copies its values into the parameters through
        /// OnActiveConfigurationChanged and then notifies the three derived flags, which have no
        /// setter and would otherwise not refresh in bindings.
        /// </summary>
        public Configuration ActiveConfiguration
        {
            get { return activeConfiguration; }
            set
            {
                // SetProperty returns false for the same object, so reassigning the current
                // configuration neither reloads parameter values nor raises the flag
                // notifications.
                if (SetProperty(ref activeConfiguration, value))
                {
                    this.OnActiveConfigurationChanged(activeConfiguration);
                    OnPropertyChanged(nameof(HasActiveConfiguration));
                    OnPropertyChanged(nameof(HasActiveClonedConfiguration));
                    OnPropertyChanged(nameof(HasActiveNotClonedConfiguration));
                }
            }
        }
        /// <summary>
        /// Created in the constructor with OnApplyConfigurationProcess attached; it keeps the
        /// diagnostics of the last apply, which ApplyConfiguration and ApplyClone read back after
        /// each run.
        /// </summary>
        protected ConfigurationManager ConfigurationManager { get; }
        /// <summary>
        /// Multi-selection of the grid; when it holds any item, ExportValuesLogAsync exports only
        /// these parameters instead of the visible list.
        /// </summary>
        public ObservableCollection<Parameter> SelectedParameters { get; } = new ObservableCollection<Parameter>();
        /// <summary>
        /// Filtered list bound to the grid; ProcessParametersOperation replaces its contents while
        /// its change notifications are paused and then raises a single reset.
        /// </summary>
        public BindingList<Parameter> VisibleParameters { get; } = new BindingList<Parameter>();
        public Workspace Workspace { get; } = new Workspace();
        /// <summary>
        /// Kept in string.Compare order by GetOrAddTag; the Enabled flag of each entry drives the
        /// tag filter in FilterVisibleParameters.
        /// </summary>
        public DispatchedObservableCollection<ParameterTag> AvailableTags { get; } = new DispatchedObservableCollection<ParameterTag>();

        #endregion

        #region Properties -> Profiles

        public Profile ActiveProfile
        {
            get { return activeProfile; }
            set
            {
                if (SetProperty(ref activeProfile, value))
                {
                    // The change is wrapped in ProcessParametersOperation because the base
                    // GetParametersManager returns ActiveProfile, so the visible list has to be
                    // rebuilt from the new profile after OnActiveProfileChanged runs.
                    ProcessParametersOperation(() =>
                    {
                        this.OnActiveProfileChanged(ActiveProfile);
                        OnPropertyChanged(nameof(HasActiveProfile));
                    });
                }
            }
        }

        #endregion

        #region Properties -> Languages

        public Language ActiveLanguage
        {
            get { return activeLanguage; }
            set
            {
                // The handler is removed from the old language before SetProperty and added to the
                // current one afterwards, even when the value did not change; the pair keeps
                // exactly one subscription, so text edits in the active language reach parameter
                // descriptions through OnLanguageValueChanged.
                if (this.activeLanguage != null)
                {
                    this.activeLanguage.ValueChanged -= OnLanguageValueChanged;
                }

                if (SetProperty(ref activeLanguage, value))
                {
                    OnActiveLanguageChanged(ActiveLanguage);
                    OnPropertyChanged(nameof(HasActiveLanguage));
                }

                if (this.activeLanguage != null)
                {
                    this.activeLanguage.ValueChanged += OnLanguageValueChanged;
                }
            }
        }

        #endregion

        #region Properties -> Device information

        /// <summary>
        /// Boot, firmware and serial number of the connected device, filled in OnTargetConnected
        /// and set to null on disconnect; UpdateClonedConfigurationBootAndFirmware reads it, so
        /// clone creation depends on a connected device.
        /// </summary>
        public DeviceInfoData DeviceInfo { get; set; }

        #endregion

        #region Properties -> ViewModel commands

        /// <summary>
        /// Cleared on every disconnect by OnTargetDisconnected.
        /// </summary>
        public bool CanClone
        {
            get { return canClone; }
            set { SetProperty(ref canClone, value); }
        }

        public bool CanCopyConfiguration
        {
            get { return canCopyConfiguration; }
            set { SetProperty(ref canCopyConfiguration, value); }
        }


        /// <summary>
        /// A null configuration and the NoConfiguration placeholder both count as no active
        /// configuration; the cloned and not-cloned flags split the remaining case by Type, so
        /// exactly one of them is true whenever a configuration is active.
        /// </summary>
        public bool HasActiveConfiguration => ActiveConfiguration != null && ActiveConfiguration != NoConfiguration;
        public bool HasActiveClonedConfiguration => HasActiveConfiguration && ActiveConfiguration.Type == ConfigurationType.Cloned;
        public bool HasActiveNotClonedConfiguration => HasActiveConfiguration && !(ActiveConfiguration.Type == ConfigurationType.Cloned);

        /// <summary>
        /// A language whose Name is null or empty does not count as active, even though it can
        /// still be the ActiveLanguage object.
        /// </summary>
        public bool HasActiveLanguage => ActiveLanguage != null && !string.IsNullOrEmpty(ActiveLanguage.Name);
        public bool HasActiveProfile => ActiveProfile != null && ActiveProfile != NoProfile;
        /// <summary>
        /// Both user kinds are false in the base; IsPriberoUser decides whether AddLanguage offers
        /// automatic translation and whether comparisons exclude any attributes.
        /// </summary>
        public virtual bool IsPriberoUser => false;
        public virtual bool IsDeveloperUser => false;

        /// <summary>
        /// Computed by InitializeSetTime on connection and cleared on disconnect; virtual, so a
        /// derived class may override it.
        /// </summary>
        public virtual bool IsSetTimeAvailable
        {
            get { return isSetTimeAvailable; }
            set
            {
                SetProperty(ref isSetTimeAvailable, value);
            }
        }

        /// <summary>
        /// Read live from the active target, so it raises no notification on its own;
        /// OnTargetConnected and OnTargetDisconnected raise PropertyChanged for it explicitly.
        /// </summary>
        public bool IsOnLine => TargetsManager.ActiveTarget?.OnLine ?? false;

        /// <summary>
        /// True when the device reported at least one snapshot at connection time, as counted by
        /// GetNrOfSnapshotPresent.
        /// </summary>
        public bool IsSnapshotPresent
        {
            get { return isSnapshotPresent; }
            private set
            {
                SetProperty(ref isSnapshotPresent, value);
            }
        }

        /// <summary>
        /// Single selection that CmdParameterChanged acts on; SetTime moves it to each time
        /// parameter in turn so the command edits the right one.
        /// </summary>
        public Parameter SelectedParameter
        {
            get { return selectedParameter; }
            set
            {
                SetProperty(ref selectedParameter, value);
            }
        }

        /// <summary>
        /// When true, connect and disconnect messages also publish a StatusMessage for the target
        /// through SendStatusMessage.
        /// </summary>
        public virtual bool StandAloneEditing => true;
        /// <summary>
        /// Which view of the parameters is shown; ProcessParametersOperation sets it to None while
        /// it runs and restores the resolved context at the end, so bindings briefly see None
        /// during every refresh.
        /// </summary>
        public WorkspaceContext CurrentContext
        {
            get { return currentContext; }
            set { SetProperty(ref currentContext, value); }
        }

        /// <summary>
        /// CRC information copied from the target master on connection; nothing here clears it on
        /// disconnect.
        /// </summary>
        public CommissioningCrcInfo TargetCommissioningCrcInfo { get; private set; }

        /// <summary>
        /// Toggled by ToggleCfgComparingMode, which flips it back when the user cancels or there is
        /// nothing to compare against.
        /// </summary>
        public bool IsComparingMode
        {
            get { return isComparingMode; }
            set { SetProperty(ref isComparingMode, value); }
        }

        /// <summary>
        /// Names shown above the two compared columns, set after both compared configurations are
        /// chosen.
        /// </summary>
        public string CompareCfgAName
        {
            get { return compareCfgAName; }
            private set { SetProperty(ref compareCfgAName, value); }
        }

        public string CompareCfgBName
        {
            get { return compareCfgBName; }
            private set { SetProperty(ref compareCfgBName, value); }
        }

        /// <summary>
        /// Comparison rows filled from ConfigurationComparer.ResultMasterA and cleared when
        /// comparing mode ends; both updates run inside ProcessParametersOperation so the bindings
        /// reset once.
        /// </summary>
        public BindingList<ComparedParameter> ComparedItems { get; } = new BindingList<ComparedParameter>();

        /// <summary>
        /// Resolved from the IoC container on first use and cached in the backing field afterwards.
        /// </summary>
        public ITargetsManager TargetsManager => this.targetsManager ?? (this.targetsManager = IoC.Instance.Resolve<ITargetsManager>());

        /// <summary>
        /// Each command is built on first access and cached in its backing field, so bindings
        /// always receive the same instance.
        /// </summary>
        public ICommand CmdAddConfiguration => this.cmdAddConfiguration ?? (this.cmdAddConfiguration = new DelegateCommand(AddConfiguration));
        public ICommand CmdAddLanguage => this.cmdAddLanguage ?? (this.cmdAddLanguage = new DelegateCommand(AddLanguage));
        /// <summary>
        /// Empty or null tag text adds nothing, because GetOrAddTag returns null for it.
        /// </summary>
        public ICommand CmdAddNewTag => this.cmdAddNewTag ?? (this.cmdAddNewTag = new DelegateCommand<string>(tag => GetOrAddTag(tag)));
        public ICommand CmdApplyClonedConfiguration => this.cmdApplyClonedConfiguration ?? (this.cmdApplyClonedConfiguration = new DelegateCommand<Configuration>(ApplyClonedConfigurationAsync));
        public ICommand CmdApplyDefaultValuesToConfiguration => this.cmdApplyDefaultValuesToConfiguration ?? (this.cmdApplyDefaultValuesToConfiguration = new DelegateCommand<Configuration>(ApplyDefaultValuesToConfiguration));
        public ICommand CmdApplyConfiguration => this.cmdApplyConfiguration ?? (this.cmdApplyConfiguration = new DelegateCommand<Configuration>(ApplyConfigurationAsync));
        /// <summary>
        /// The same method serves both file commands; the flag selects the file extension offered
        /// and the configuration type the loaded file must have.
        /// </summary>
        public ICommand CmdApplyConfigurationFromFile => this.cmdApplyConfigurationFromFile ?? (this.cmdApplyConfigurationFromFile = new DelegateCommand(() => ApplyConfigurationFromFile(false)));
        public ICommand CmdApplyCloneFromFile => this.cmdApplyCloneFromFile ?? (this.cmdApplyCloneFromFile = new DelegateCommand(() => ApplyConfigurationFromFile(true)));
        public ICommand CmdChangeWorkspaceContext => this.cmdChangeWorkspaceContext ?? (this.cmdChangeWorkspaceContext = new DelegateCommand<WorkspaceContext>(ChangeWorkspaceContext));
        public ICommand CmdClearConfiguration => this.cmdClearConfiguration ?? (this.cmdClearConfiguration = new DelegateCommand<Configuration>(ClearConfiguration));
        public ICommand CmdCopyConfiguration => this.cmdCopyConfiguration ?? (this.cmdCopyConfiguration = new DelegateCommand<Configuration>(CopyConfiguration));
        public ICommand CmdCopyValuesToConfiguration => this.cmdCopyValuesToConfiguration ?? (this.cmdCopyValuesToConfiguration = new DelegateCommand(CopyValuesToConfiguration));
        public ICommand CmdCreateClonedConfiguration => this.cmdCreateClonedConfiguration ?? (this.cmdCreateClonedConfiguration = new DelegateCommand(CreateClonedConfiguration));
        public ICommand CmdDeviceRecover => this.cmdDeviceRecover ?? (this.cmdDeviceRecover = new DelegateCommand(DeviceRecover));
        public ICommand CmdExportConfiguration => this.cmdExportConfiguration ?? (this.cmdExportConfiguration = new DelegateCommand<Configuration>(ExportConfiguration));
        public ICommand CmdExportValuesLog => this.cmdExportValuesLog ?? (this.cmdExportValuesLog = new DelegateCommand(ExportValuesLogAsync));
        public ICommand CmdImportConfiguration => this.cmdImportConfiguration ?? (this.cmdImportConfiguration = new DelegateCommand(ImportConfiguration));
        /// <summary>
        /// The only command with a can-execute check: editing is allowed only when a parameter is
        /// selected and CanEditParameter accepts the edited column name passed as the command
        /// parameter.
        /// </summary>
        public ICommand CmdParameterChanged => this.cmdParameterChanged ?? (this.cmdParameterChanged = new DelegateCommand<string>(OnParameterChanged, CanEditParameter));
        public ICommand CmdRemoveConfiguration => this.cmdRemoveConfiguration ?? (this.cmdRemoveConfiguration = new DelegateCommand<Configuration>(RemoveConfiguration));
        public ICommand CmdRemoveLanguage => this.cmdRemoveLanguage ?? (this.cmdRemoveLanguage = new DelegateCommand<Language>(RemoveLanguage));
        public ICommand CmdRemoveParameter => this.cmdRemoveParameter ?? (this.cmdRemoveParameter = new DelegateCommand<Parameter>(RemoveParameter));
        public ICommand CmdSaveWorkspace => this.cmdSaveWorkspace ?? (this.cmdSaveWorkspace = new DelegateCommand(SaveWorkspace));
        public ICommand CmdSaveAsWorkspace => this.cmdSaveAsWorkspace ?? (this.cmdSaveAsWorkspace = new DelegateCommand(SaveAsWorkspace));
        public ICommand CmdSelectAllTags => this.cmdSelectAllTags ?? (this.cmdSelectAllTags = new DelegateCommand<bool>(SelectAllTags));
        public ICommand CmdSetConfigurationValues => this.cmdSetConfigurationValues ?? (this.cmdSetConfigurationValues = new DelegateCommand(SetConfigurationValues));
        public ICommand CmdShowCredits => this.cmdShowCredits ?? (this.cmdShowCredits = new DelegateCommand(ShowCredits));
        public ICommand CmdToggleTag => this.cmdToggleTag ?? (this.cmdToggleTag = new DelegateCommand<ParameterTag>(ToggleTag));
        public ICommand CmdTranslateLanguage => this.cmdTranslateLanguage ?? (this.cmdTranslateLanguage = new DelegateCommand<Language>(TranslateLanguage));
        public ICommand CmdUpdateClonedConfiguration => this.cmdUpdateClonedConfiguration ?? (this.cmdUpdateClonedConfiguration = new DelegateCommand<Configuration>(UpdateClonedConfiguration));
        public ICommand CmdSetCurrentTime => this.cmdSetCurrentTime ?? (this.cmdSetCurrentTime = new DelegateCommand(SetCurrentTimeToDevice));
        public ICommand CmdSettings => this.cmdSettings ?? (this.cmdSettings = new DelegateCommand(Settings));
        public ICommand CmdToggleCfgComparingMode => this.cmdToggleCfgComparingMode ?? (this.cmdToggleCfgComparingMode = new DelegateCommand(ToggleCfgComparingMode));
        public ICommand CmdSnapshot => this.cmdSnapshot ?? (this.cmdSnapshot = new DelegateCommand<Target>(Snapshot));

        /// <summary>Charts view-model.</summary>
        public MonitoringViewModel Monitoring { get; } = new MonitoringViewModel();

        #endregion

        #endregion

        #region Data Members

        /// <summary>
        /// Parameters manager for a context; the base returns the active profile for every context,
        /// and both ProcessParametersOperation and OnActiveConfigurationChanged take their
        /// parameter list from it.
        /// </summary>
        protected virtual IParametersManager GetParametersManager(WorkspaceContext context) => ActiveProfile;

        private Configuration activeConfiguration;
        private Profile activeProfile;
        private Language activeLanguage;
        private bool canClone;
        private bool canCopyConfiguration;
        private bool isSetTimeAvailable;
        private bool isSnapshotPresent;
        private Parameter selectedParameter;
        private bool isComparingMode;
        private string compareCfgAName;
        private string compareCfgBName;

        private ITargetsManager targetsManager;
        private ICommand cmdAddConfiguration;
        private ICommand cmdAddLanguage;
        private ICommand cmdAddNewTag;
        private ICommand cmdApplyClonedConfiguration;
        private ICommand cmdApplyDefaultValuesToConfiguration;
        private ICommand cmdApplyConfiguration;
        private ICommand cmdApplyConfigurationFromFile;
        private ICommand cmdApplyCloneFromFile;
        private ICommand cmdChangeWorkspaceContext;
        private ICommand cmdClearConfiguration;
        private ICommand cmdCopyConfiguration;
        private ICommand cmdCopyValuesToConfiguration;
        private ICommand cmdCreateClonedConfiguration;
        private ICommand cmdDeviceRecover;
        private ICommand cmdExportConfiguration;
        private ICommand cmdExportValuesLog;
        private ICommand cmdImportConfiguration;
        private ICommand cmdParameterChanged;
        private ICommand cmdRemoveConfiguration;
        private ICommand cmdRemoveLanguage;
        private ICommand cmdRemoveParameter;
        private ICommand cmdSaveWorkspace;
        private ICommand cmdSaveAsWorkspace;
        private ICommand cmdSelectAllTags;
        private ICommand cmdSetConfigurationValues;
        private ICommand cmdShowCredits;
        private ICommand cmdToggleTag;
        private ICommand cmdTranslateLanguage;
        private ICommand cmdUpdateClonedConfiguration;
        private ICommand cmdSetCurrentTime;
        private ICommand cmdSettings;
        private ICommand cmdToggleCfgComparingMode;
        private ICommand cmdSnapshot;
        /// <summary>
        /// The view starts in the Monitoring context, the only context in which CanEditParameter
        /// allows editing live values.
        /// </summary>
        private WorkspaceContext currentContext = WorkspaceContext.Monitoring;

        #endregion

        #region Constructor and Init

        /// <summary>
        /// Field initializers have already created Workspace, the lists and Monitoring when the
        /// body runs, so the property setters below can refresh parameters; assigning the
        /// placeholders first means ActiveProfile and ActiveConfiguration are not null at start.
        /// </summary>
        public WorkspaceManagerViewModel()
        {
            this.ActiveProfile = NoProfile;
            this.ActiveConfiguration = NoConfiguration;

            // Message registration happens before ConfigurationManager exists, so a target message
            // arriving in between would meet no ConfigurationManager.
            this.InitializeMessages();

            this.ConfigurationManager = new ConfigurationManager();
            this.ConfigurationManager.OnProcess += OnApplyConfigurationProcess;

            // Ctrl+S runs SaveWorkspace, which is empty in this class and saves only when a
            // derived class overrides it.
            AddKeyboardAction(InputKey.S, ModifierKey.Control, SaveWorkspace);
        }

        /// <summary>Apply configuration to devide.</summary>
        /// <returns>True if the configuration was applied, false otherwise.</returns>
        protected virtual bool ApplyConfiguration(Configuration configuration)
        {
            // Send it to device
            bool result = ApplyConfiguration(configuration, out DiagnosticsContainer diagnostics);

            // Show diagnostics
            ShowDiagnostics(diagnostics, "Apply Configuration", configuration.Name);

            // The diagnostics are shown whether or not the apply succeeded, using the default
            // options of the full overload; the returned flag only tells the caller whether it
            // worked.
            return result;
        }

        /// <summary>Apply configuration to devide.</summary>
        /// <param name="clear">False to keep the diagnostics of the previous apply ahead of the new ones.</param>
        /// <param name="throwOnUnknown">True to throw, before writing anything, if a parameter is unknown to the device (it has no watch).</param>
        /// <returns>True if the configuration was applied, false otherwise.</returns>
        protected virtual bool ApplyConfiguration(Configuration configuration, out DiagnosticsContainer diagnostics, bool verify = false, int verifyDelay = 0, bool stopOnError = false, bool smartApply = false, Action<int, int> updateProgress = null, bool clear = true, bool throwOnUnknown = false)
        {
            // With throwOnUnknown the search runs before anything is written, so a configuration
            // naming a parameter without a watch fails as a whole; without it the search is
            // skipped and the variable stays null.
            var unknownParameter = throwOnUnknown ? configuration.Parameters.FirstOrDefault(parameter => parameter.Parameter.Watch == null) : null;
            if (unknownParameter != null)
            {
                throw new InvalidOperationException(string.Format(CommissioningStrings.UnableToSetParameter_0, unknownParameter.Name));
            }

            // With clear set to false, the container left by the previous apply is kept so its
            // entries stay ahead of the new ones; with clear true the new diagnostics are returned
            // as they are.
            var previousDiagnostics = clear ? null : ConfigurationManager.Diagnostics;

            bool ok = false;
            // Watch monitoring and charts are paused during the write, and Init receives the
            // verify, delay, stop-on-error and smart-apply options before each apply.
            DoActionSuspendingMonitoring(() =>
            {
                ConfigurationManager.Init(verify, verifyDelay, stopOnError, smartApply);
                ok = ConfigurationManager.ApplyConfiguration(configuration, updateProgress);
            });

            // Get diagnostics
            diagnostics = ConfigurationManager.Diagnostics;

            // Append them to the previous ones
            if (previousDiagnostics != null)
            {
                // Each new entry is copied into the earlier container with its kind kept, so both
                // applies end in one list in order, for example a warning from the first apply
                // followed by an error from the second.
                foreach (var diagnostic in diagnostics)
                {
                    switch (diagnostic.Type)
                    {
                        case DiagnosticType.Error:
                            previousDiagnostics.AddError(diagnostic.Description, diagnostic.ParameterName, diagnostic.OldValue, diagnostic.NewValue);
                            break;
                        case DiagnosticType.Warning:
                            previousDiagnostics.AddWarning(diagnostic.Description, diagnostic.ParameterName, diagnostic.OldValue, diagnostic.NewValue);
                            break;
                        default:
                            previousDiagnostics.AddMessage(diagnostic.Description, diagnostic.ParameterName, diagnostic.OldValue, diagnostic.NewValue);
                            break;
                    }
                }

                diagnostics = previousDiagnostics;
            }

            return ok;
        }

        /// <summary>Apply cloned configuration to devide.</summary>
        /// <returns>True if the configuration and binar (if need) were applied, false otherwise.</returns>
        protected void ApplyClonedConfigurationAsync(Configuration configuration)
        {
            // LoadingService shows this operation while the clone apply and its dialogs run inside
            // it; the boolean result of ApplyClonedConfiguration is not used here.
            LoadingOperation operation = new LoadingOperation(
                CommissioningStrings.ApplyingCloneCfg,
                CommissioningStrings.Clone,
                1000,
                -1);

            LoadingService.ExecuteOperationAsync(operation, () => ApplyClonedConfiguration(configuration, operation));
        }

        /// <summary>Apply cloned configuration to devide.</summary>
        /// <returns>True if the configuration and binar (if need) were applied, false otherwise.</returns>
        private bool ApplyClonedConfiguration(Configuration configuration, LoadingOperation operation)
        {
            // Send it to device
            bool result = ApplyClone(configuration, operation, out DiagnosticsContainer diagnostics);

            // Show diagnostics
            if (diagnostics != null)
            {
                // Diagnostics stay null when ApplyClone stopped early or the binary dialog was not
                // confirmed, so nothing is shown in those cases.
                ShowDiagnostics(diagnostics, "Apply Cloned Configuration", configuration.Name);
            }

            return result;
        }

        /// <summary>
        /// The last entry's description becomes the headline, so callers such as
        /// ImportConfiguration add their summary message last. When any error or warning exists,
        /// the whole list is saved as a CSV report and its path is appended; errors make the dialog
        /// an error, warnings alone a warning, and otherwise it is informational.
        /// </summary>
        protected void ShowDiagnostics(DiagnosticsContainer diagnostics, string operationName, string operationItemName)
        {
            // Get message
            string message = diagnostics.Last().Description;
            DialogMessageType messageType = DialogMessageType.information;

            // Check if there was errors or warnings
            if (diagnostics.HasErrorsOrWarnings)
            {
                // Save log
                string logName = PathUtils.Combine(CommissioningConstants.ReportsDir, operationName, Workspace.Name + "-" +
                                    operationItemName + "-" +
                                    DateTime.Now.ToString("yyyy-MM-dd-HH_mm_ss") + ".csv");
                // The report goes to a subfolder named after the operation, and its file name
                // joins workspace name, item name and a timestamp whose time part uses
                // underscores, since colons are not allowed in Windows file names.
                diagnostics.Save(logName, operationName + " " + operationItemName + " (" + Workspace.Name + ")");

                message = message + Environment.NewLine + string.Format(CommissioningStrings.ShowDiagnosticReportsMsg_0, logName);
                messageType = diagnostics.HasErrors ? DialogMessageType.error : DialogMessageType.warning;
            }

            DialogService.ShowMessage(new DialogMessageSettings(message, operationName, messageType));
        }

        /// <summary>Apply cloned configuration to devide.</summary>
        /// <returns>True if the configuration and binar (if need) were applied, false otherwise.</returns>
        protected bool ApplyClone(Configuration configuration, LoadingOperation operation, out DiagnosticsContainer diagnostic)
        {
            // Returns false with null diagnostics when the configuration is not cloned, the active
            // target is not an online RuntimeTarget, its commissioning info cannot be read or the
            // cloning password check fails.
            bool result;
            RuntimeTarget target;

            diagnostic = null;

            // This must be a cloned configuration
            if (configuration.Type != ConfigurationType.Cloned)
                return false;

            // Is device online
            target = TargetsManager.ActiveTarget as RuntimeTarget;
            if (target == null || !target.OnLine)
                return false;

            // Get target commissioning info
            CommissioningInfo targetCommissioningInfo = RetrieveCommissioningInfo(target, operation);
            // A null info means the commissioning block could not be obtained from the device; the
            // error dialog is shown asynchronously and the apply stops.
            if (targetCommissioningInfo == null)
            {
                // Show error
                DialogService.ShowMessageAsync(new DialogMessageSettings(
                    CommissioningStrings.ApplyCloneCantGetDeviceInfo,
                    CommissioningStrings.ApplyCloneConfigurationFailed,
                    DialogMessageType.error), 2000);

                return false;
            }

            // Check Device Cloning Password
            if (!CheckCloningPermission())
            {
                DialogService.ShowMessage(new DialogMessageSettings(ComponentsStrings.WrongPassword, ComponentsStrings.Error, DialogMessageType.error));
                return false;
            }

            // Check if we need to upload boot and firmware (in case where device != cloned info)
            if (ConfigurationManager.NeedBinaryDownload(configuration.Info, targetCommissioningInfo.Info, target.Master.DeviceVer))
            {
                // Reached when NeedBinaryDownload finds that the application info stored in the
                // clone does not fit the device, so boot and firmware must be sent along;
                // otherwise the else branch uses the plain apply overload, which returns its
                // diagnostics without showing them.
                result = false;

                // We have to update boot and/or firmware
                ApplyCloneConfigurationViewModel viewModel = new ApplyCloneConfigurationViewModel();
                // Show dialog to ask for target password and upload boot and firmware if needed (and verification fails)
                viewModel.Init(configuration, target.Master.DeviceVer, targetCommissioningInfo.Info);


                // Only an OK result applies the packet the dialog prepared; any other result
                // leaves the result false and the diagnostics null.
                if (viewModel.AppearDialog() == DialogResult.ok)
                {
                    // Get the packet
                    SmartPacket packet = viewModel.Packet;

                    // Apply it
                    DoActionSuspendingMonitoring(() =>
                    {
                        result = ConfigurationManager.ApplyCloneConfiguration(configuration, target, packet, operation, null);
                    });

                    diagnostic = ConfigurationManager.Diagnostics;
                }

                // On the binary path the target is disconnected afterwards, whether or not
                // anything was written.
                target.Disconnect();

                return result;
            }
            else
            {
                // Configuration should be compatible with boot and firmware
                return ApplyConfiguration(configuration, out diagnostic);
            }
        }

        /// <summary>Check if the parameter can be edited.</summary>
        protected virtual bool CanEditParameter(Parameter parameter, string propertyName)
        {
            // A null or unknown column name is never editable. ConfigurationValue needs an active
            // non-cloned configuration and a writable parameter with PriberoStored; Value needs
            // the Monitoring context, a writable parameter and a watch; ValueA needs a
            // ComparedParameter whose A side is writable and already holds text; ValueB is never
            // editable.
            bool result = false;

            if (propertyName != null)
            {
                switch (propertyName)
                {
                    case "ConfigurationValue":
                    {
                        // Can edit configuration values if there is an active configuration. It cannot be a cloned configuration.
                        if (HasActiveNotClonedConfiguration)
                        {
                            // Can edit only non-read-only parameters and parameters that can be managed by config
                            result = !parameter.ReadOnly && parameter.HasAttribute(ParameterAttributes.PriberoStored);
                        }
                        break;
                    }
                    case "Value":
                    {
                        // Can be edited while monitoring a target
                        if (CurrentContext == WorkspaceContext.Monitoring && !parameter.ReadOnly)
                        {
                            result = parameter.Watch != null;
                        }
                        break;
                    }
                    case "ValueA":
                    {
                        if (parameter is ComparedParameter mergedCfgParameter && !mergedCfgParameter.IsReadOnlyA && !string.IsNullOrEmpty(mergedCfgParameter.ValueA))
                        {
                            result = true;
                        }
                        break;
                    }
                    case "ValueB":
                    {
                        result = false;
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// An empty stored password lets cloning through without a prompt. Otherwise the entered
        /// text is hashed with HashCloningPassword and must equal the profile's stored value
        /// exactly; an empty or cancelled input fails.
        /// </summary>
        protected virtual bool CheckCloningPermission()
        {
            // Check if there is a password
            if (string.IsNullOrEmpty(ActiveProfile.CloningPassword))
            {
                return true;
            }

            // Else, ask for password
            string password = DialogService.RequestInput(new DialogInputSettings(
                ComponentsStrings.RequestPasswordInsert,
                ComponentsStrings.PasswordRequest,
                DialogInputType.hidden,
                16));

            // Check the hashed password
            if (!string.IsNullOrEmpty(password))
            {
                var hashedPassword = HashCloningPassword(password);
                if (ActiveProfile.CloningPassword == hashedPassword)
                    return true;
            }

            return false;
        }

        #endregion

        #region Common methods

        /// <summary>Ask user to save the workspace, whether it is necessary.</summary>
        protected virtual void AskSaveWorkspace()
        {
            // No prompt appears for a closed or unmodified workspace. Only Yes saves; No and
            // Cancel both return without saving, so callers cannot tell a cancel from a refusal.
            if (!Workspace.IsOpen || !Workspace.IsModified)
            {
                return;
            }

            var dialogResult = DialogService.ShowMessage(new DialogMessageSettings(
                CommissioningStrings.SaveWorkspaceText,
                CommissioningStrings.SaveWorkspaceTitle,
                DialogMessageType.question,
                DialogButton.yesNoCancel));

            if (dialogResult != DialogResult.yes)
            {
                return;
            }

            SaveWorkspace();
        }

        /// <summary>Close the workspace. Unload content and save it, if necessary.</summary>
        public virtual void CloseWorkspace()
        {
            // Save page layout
            PlatformService.SaveViewsLayout(this);

            // Save user settings
            SaveUserSettings();

            // Unload workspace
            Workspace.Unload();

            // Unload active configuration and profile
            ActiveConfiguration = NoConfiguration;
            // Resetting to the placeholders goes through the property setters, so the parameter
            // values and visible list are refreshed against the unloaded workspace.
            ActiveProfile = NoProfile;

            // Tags are cleared because LoadTags only adds missing names on the next load; leaving
            // comparing mode through its toggle also empties ComparedItems.
            this.AvailableTags.Clear();

            if (this.IsComparingMode)
            {
                ToggleCfgComparingMode();
            }

            // Close monitoring...
            this.Monitoring?.Stop();
        }

        /// <summary>Copy configuration.</summary>
        protected virtual void CopyConfiguration(Configuration configurationToCopy)
        {
            // The suggestion is the source name, an underscore and the localized copy word, and
            // RequestConfigurationName appends the first free counter, giving for example
            // Cfg_Copy1, or Cfg_Copy2 when that exists. A null answer copies nothing, and
            // AddConfiguration keeps the source type only when it is Cloned.
            string newConfigurationName = RequestConfigurationName(configurationToCopy.Name + "_" + ComponentsStrings.Copy);
            if (newConfigurationName == null)
                return;

            var configParametersData = new List<ParameterData>();
            foreach (ParameterData parameterData in configurationToCopy.Save().Parameters)
            {
                configParametersData.Add(parameterData);
            }

            this.AddConfiguration(newConfigurationName, configParametersData, configurationToCopy.Info, configurationToCopy.Type);
        }

        /// <summary>Returns the visible parameters, according to the selected workspace options.</summary>
        protected virtual IEnumerable<Parameter> FilterVisibleParameters(IEnumerable<Parameter> parameters)
        {
            // Only parameters whose channel text contains NFC or Parameters as a substring are
            // candidates at all.
            var base_ = parameters.Where(p => p.ChannelsString.Contains("NFC") || p.ChannelsString.Contains("Parameters"));
            // The tag filter applies only when some but not all tags are enabled: with three tags,
            // zero or three enabled return every candidate, while one or two enabled keep only
            // parameters holding an enabled tag.
            var filterEnabled = AvailableTags.Count(t => t.Enabled);

            // No tags or all have been selected at once
            if (filterEnabled == 0 || filterEnabled == AvailableTags.Count())
                return base_;

            // Variables with no tags need special handling
            var noneTag = AvailableTags.FirstOrDefault(t => t.Name == NoneText);

            // An untagged parameter passes only through an enabled tag named NoneText; a tagged
            // parameter passes when any of its own tags is enabled.
            return base_.Where(item => {
                return (noneTag != null && item.Tags.Count == 0 && noneTag.Enabled) || item.Tags.Any(tag => tag.Enabled);
            });
        }

        /// <summary>Returns the type given to new configurations.</summary>
        protected virtual ConfigurationType GetDefaultConfigurationType()
        {
            // New and copied non-cloned configurations receive this type; the base returns
            // Factory, the same type ApplyConfigurationFromFile requires for non-clone files.
            return ConfigurationType.Factory;
        }

        /// <summary>Registers to the messages of interest.</summary>
        protected virtual void InitializeMessages()
        {
            // Register to Targeting Environment
            Messenger.Instance.Register<TargetMessage>(this, OnTargetMessage);

            // Register for commissioning messages
            Messenger.Instance.Register<WorkspaceMessage>(this, OnWorkspaceMessage);
        }

        /// <summary>
        /// Set-time is offered only when the workspace parameters together carry TimeZone,
        /// DateAndTime and SyncDateAndTime, the same three attributes SetTime looks up; they may
        /// sit on different parameters.
        /// </summary>
        protected virtual void InitializeSetTime()
        {
            IsSetTimeAvailable = false;
            if (this.Workspace != null)
            {
                var payloadAttributes = this.Workspace.Parameters.SelectMany(p => p.Attributes);
                IsSetTimeAvailable = payloadAttributes.Contains(ParameterAttributes.TimeZone) &&
                                     payloadAttributes.Contains(ParameterAttributes.DateAndTime) &&
                                     payloadAttributes.Contains(ParameterAttributes.SyncDateAndTime);
            }
        }

        /// <summary>
        /// Exiting the application saves user settings just as CloseWorkspace does; other workspace
        /// actions are ignored here.
        /// </summary>
        private void OnWorkspaceMessage(WorkspaceMessage message)
        {
            // Exiting application
            if (message.Action == WorkspaceAction.OnExitingApplication)
            {
                // Save user settings
                SaveUserSettings();
            }
        }

        #endregion

        #region Load workspace data on viewmodel

        /// <summary>Load a workspace data in the viewmodel.</summary>
        protected virtual Errs LoadWorkspace(WorkspaceData workspaceData)
        {
            // Load the business model
            Errs result = Workspace.Load(workspaceData);
            // A failed model load returns its error before any language, tag, layout or user
            // setting is touched.
            if (result.NotOk())
            {
                return result;
            }

            // Load languages
            this.ActiveLanguage = Workspace.Languages.FirstOrDefault();
            // The first language, or null when there is none, becomes active before tags are
            // collected; the views layout and user settings are loaded last, once the parameters
            // exist.
            LoadTags();

            // Load page layout
            PlatformService.LoadViewsLayout(this);
            LoadUserSettings();

            return Errs.Ok;
        }

        #endregion

        #region On Viewmodel events

        /// <summary>ActiveConfiguration property changed.</summary>
        protected virtual void OnActiveConfigurationChanged(Configuration configuration)
        {
            // Runs inside ProcessParametersOperation so the visible list is rebuilt once, after
            // every value and visibility flag has been set.
            ProcessParametersOperation(() =>
            {
                // Assign the new active configuration to parameters
                var activeProfile = Workspace.Profiles.FirstOrDefault(item => item != NoProfile && item.Type == ProfileType.UI);
                // The profile used for visibility is the workspace's first UI-type profile, not
                // ActiveProfile, while the values are written to the parameters of the current
                // context's manager.
                foreach (var parameter in GetParametersManager(CurrentContext).Parameters)
                {
                    // Set configuration value to parameter
                    var configurationParameter = configuration?.GetParameter(parameter.Name);
                    // A parameter missing from the configuration, or every parameter when the
                    // configuration is null, gets an empty configuration value; present ones take
                    // the stored value together with its validation error.
                    if (configurationParameter != null)
                    {
                        parameter.ConfigurationValueUnion = configurationParameter.ValueUnion;
                        parameter.SetPropertyError("ConfigurationValue", configurationParameter.Error);
                    }
                    else
                    {
                        parameter.ConfigurationValue = string.Empty;
                    }

                    // Apply visibility options from profile
                    bool? visibility = false;
                    // Visibility starts as false for parameters outside that profile. Inside it, a
                    // parameter whose visibility parameter carries CanHideUI takes that
                    // parameter's boolean value from the configuration, or null when the
                    // configuration lacks it; any other profile parameter is visible.
                    var profileParameter = activeProfile?.GetParameter(parameter.Name);
                    if (activeProfile != null && profileParameter != null)
                    {
                        if (profileParameter.VisibilityParameter != null && profileParameter.VisibilityParameter.HasAttribute(ParameterAttributes.CanHideUI))
                        {
                            visibility = configuration?.GetParameter(profileParameter.Visibility)?.ValueUnion?.BOOL;
                        }
                        else
                        {
                            // This parameter can not be hidden or not exits in the configuration, use default visibility
                            visibility = true;
                        }
                    }
                    parameter.UIVisibility = visibility;
                }

                // Profile parameters without a visibility parameter are always visible
                if (activeProfile != null)
                {
                    // A second pass forces every profile parameter without a visibility reference
                    // to visible, overriding whatever the first pass set for it.
                    foreach (var profileParameter in activeProfile.Parameters)
                    {
                        var parameter = Workspace.GetParameter(profileParameter.Name);

                        if (profileParameter.Visibility == null)
                        {
                            parameter.UIVisibility = true;
                        }
                    }
                }
            });
        }

        /// <summary>ActiveProfile property changed.</summary>
        protected virtual void OnActiveProfileChanged(Profile profile)
        {
        }

        /// <summary>ActiveLanguage property changed.</summary>
        protected virtual void OnActiveLanguageChanged(Language language)
        {
            // Descriptions are looked up in the new language by parameter name; with a null
            // language every description becomes null.
            foreach (var parameter in Workspace.Parameters)
            {
                parameter.Description = language?.GetValue(parameter.Name);
            }
        }

        /// <summary>Parameter Changed.</summary>
        protected virtual void OnParameterChanged(Parameter parameter, string propertyName)
        {
            // Null property names are ignored. ConfigurationValue stores the edit in the active
            // configuration, ValueA and ValueB only mark the workspace modified, Value goes
            // through the watch, and TagsObject rewrites the stored tag text.
            if (propertyName != null)
            {
                switch (propertyName)
                {
                    case "ConfigurationValue":
                    {
                        SetConfigurationValue(ActiveConfiguration, parameter);
                        break;
                    }
                    case "ValueA":
                    case "ValueB":
                    {
                        // Configuration has been modified. Trigger 'modified' event
                        Workspace.OnParameterModified(parameter);
                        break;
                    }
                    case "Value":
                    {
                        // If there is actually a watch, update value from watch
                        parameter.UpdateWatchValue();
                        // When the parameter reports errors after UpdateWatchValue, the displayed
                        // value is replaced by the value read back from the watch, formatted for
                        // the parameter's data kind.
                        if (parameter.ObjectHasErrors)
                        {
                            // Restore the previous value
                            parameter.ReadWatchValue(out ValueUnion? valueToRead);
                            parameter.Value = parameter.ConvertAndFormatValue(valueToRead);

                        }

                        break;
                    }
                    // Tag edits are stored as a comma-separated list of tag names, so tags Motor
                    // and Alarm give Motor,Alarm; the workspace is then marked modified.
                    case "TagsObject":
                    {
                        // Update tag view
                        parameter.Data.TagsString = string.Join($"{','}", parameter.Tags.Select(item => item.Name));

                        // Configuration has been modified. Trigger 'modified' event
                        Workspace.OnParameterModified(parameter);
                        break;
                    }
                }
            }
        }

        /// <summary>Called when a target we can connect with (i.e.: MultiDrop) is online.</summary>
        protected virtual bool OnTargetConnected(RuntimeTarget target, LoadingOperation operation)
        {
            // Set-time availability is worked out again on every connection from the workspace
            // attributes.
            InitializeSetTime();

            // System errors are saved only while the application on the device is running.
            if (target.Master.IsAppRunning())
            {
                SaveSystemErrors(target);
            }

            // Retrieve target data
            this.DeviceInfo = new DeviceInfoData()
            {
                BootloaderVersion = target.DevBootVer,
                FirmwareVersion = target.DevFwVer,
                SerialNumber = target.DevUniqueID
            };

            this.OnPropertyChanged(nameof(IsOnLine));
            // Returning false would make OnTargetMessage set CancelOperation on the message; the
            // base always accepts the connection.
            return true;
        }

        /// <summary>Called when a target we can connect with (i.e.: MultiDrop) is offline.</summary>
        protected virtual void OnTargetDisconnected(RuntimeTarget target, LoadingOperation operation)
        {
            // Reset watch for parameters
            foreach (var parameter in Workspace.Parameters)
            {
                // Dropping the watches detaches every parameter from the departed target, so
                // CanEditParameter stops allowing live edits and the next connection needs new
                // watches from LoadCommissioningLayout.
                parameter.Watch = null;
            }

            // Charts are marked for rebuilding on the next connection.
            chartParametersInialized = false;
            this.IsSetTimeAvailable = false;

            this.CanClone = false;
            this.DeviceInfo = null;
            this.OnPropertyChanged(nameof(IsOnLine));
        }

        /// <summary>Process Environment messages.</summary>
        protected virtual void OnTargetMessage(TargetMessage message)
        {
            // Check target
            RuntimeTarget target = message.Target as RuntimeTarget;
            // Messages whose target is not a RuntimeTarget are ignored.
            if (target == null)
                return;

            LoadingOperation operation = new LoadingOperation(
                ComponentsStrings.LoadingPleaseWait,
                ComponentsStrings.LoadingPleaseWait,
                1000,
                -1);

            // Check operation
            switch (message.Operation)
            {
                // Device connected
                case TargetOperation.Connect:
                {
                    // Connect order: announce the status, start polling, take the CRC info, run
                    // OnTargetConnected inside ProcessParametersOperation so the refreshed list
                    // already sees new watches, and finally count snapshots.
                    if (this.StandAloneEditing)
                    {
                        SendStatusMessage(new StatusMessage(target.Name, TargetStatus.online));
                    }
                    this.StartDeviceStatusTask(target);
                    this.TargetCommissioningCrcInfo = target.Master.CommissioningCrcInfo;
                    ProcessParametersOperation(() =>
                    {
                        bool result = OnTargetConnected(target, operation);
                        // A false result from OnTargetConnected asks the message sender to cancel
                        // the connect operation.
                        message.CancelOperation = !result;
                    });

                    this.IsSnapshotPresent = GetNrOfSnapshotPresent(target) > 0;
                    break;
                }
                // Device disconnected
                case TargetOperation.Disconnect:
                {
                    // Unload target
                    ProcessParametersOperation(() =>
                    {
                        // Teardown order: stop polling, disable watch monitoring, clear the
                        // target's monitoring, stop the charts and drop their data, and only then
                        // clear the watches in OnTargetDisconnected.
                        StopDeviceStatusTask();
                        this.StopMonitoring();
                        ClearMonitoring(target);
                        Monitoring?.Stop();
                        Monitoring.ClearWatchesData();

                        OnTargetDisconnected(target, operation);
                    });

                    if (this.StandAloneEditing)
                    {
                        SendStatusMessage(new StatusMessage(string.Empty, TargetStatus.offline));
                    }
                    break;
                }
            }
        }

        #endregion

        #region Workspace and device operations

        /// <summary>Save the workspace.</summary>
        public virtual void SaveWorkspace()
        {
        }

        /// <summary>Save the workspace with a new name.</summary>
        public virtual void SaveAsWorkspace()
        {
        }

        /// <summary>Send a status message.</summary>
        protected virtual void SendStatusMessage(StatusMessage message)
        {
            // Sent through the global Messenger to whatever listeners are registered for
            // StatusMessage.
            Messenger.Instance.Send(message);
        }

        /// <summary>Start the task that checks the device status.</summary>
        protected virtual void StartDeviceStatusTask(RuntimeTarget target)
        {
            // Only one poll runs at a time; a call while deviceStatusTask is set, even if that
            // task has already ended, starts nothing until StopDeviceStatusTask clears the field.
            if (deviceStatusTask == null)
            {
                deviceStatusToken = new CancellationTokenSource();
                CancellationToken cancellationToken = deviceStatusToken.Token;

                deviceStatusTask = TaskUtils.DoAction(() =>
                {
                    // The loop runs while the target stays online, has a master and is not
                    // cancelled, checking the device every 500 ms.
                    while (target.OnLine && target.Master != null && !cancellationToken.IsCancellationRequested)
                    {
                        // Device not reachable: disconnect
                        if (!string.IsNullOrEmpty(target.Master.GetDevStatus(out DeviceStatus deviceStatus)))
                        {
                            // A non-empty error text from GetDevStatus means the device did not
                            // answer; the disconnect is started as a separate task and the loop
                            // returns at once.
                            TaskUtils.DoAction(() => target.Disconnect(), nameof(StartDeviceStatusTask));
                            return;
                        }

                        // Another session took the device: disconnect
                        if (target.Master.SessionID != deviceStatus.SessionID)
                        {
                            // The master's SessionID is compared with the one the device reports;
                            // a mismatch leads to the same disconnect.
                            TaskUtils.DoAction(() => target.Disconnect(), nameof(StartDeviceStatusTask));
                            return;
                        }

                        TaskUtils.Delay(500);
                    }
                }, cancellationToken, nameof(StartDeviceStatusTask));
            }
        }

        /// <summary>Stop the task that checks the device status.</summary>
        protected virtual void StopDeviceStatusTask()
        {
            // Cancellation is only requested, never awaited; the loop notices it at its next
            // check, and clearing deviceStatusTask lets StartDeviceStatusTask create a new poll.
            if (deviceStatusTask != null)
            {
                if (!deviceStatusTask.IsCompleted)
                {
                    deviceStatusToken.Cancel();
                }

                deviceStatusTask = null;
            }
        }

        /// <summary>Unregister from the target messages.</summary>
        protected virtual void UnregisterMessages()
        {
            // Only target messages are unregistered; the WorkspaceMessage registration from
            // InitializeMessages stays in place.
            Messenger.Instance.Unregister<TargetMessage>(this);
        }

        /// <summary>Show the credits.</summary>
        public void ShowCredits()
        {
            IoC.Instance.Resolve<CreditsViewModel>().Appear();
        }

        /// <summary>Ask the user and set the current time to the device.</summary>
        public void SetCurrentTimeToDevice()
        {
            // Only a Yes answer writes the time; No and Cancel leave the device unchanged.
            var dialogResult = DialogService.ShowMessage(new DialogMessageSettings(
                CommissioningStrings.SetTimeRequest,
                CommissioningStrings.SetTime,
                DialogMessageType.question,
                DialogButton.yesNoCancel));

            if (dialogResult != DialogResult.yes)
            {
                return;
            }

            SetCurrentTime();
        }

        /// <summary>Check if the device time can be read.</summary>
        public virtual bool CanGetTime(IParametersManager workspace)
        {
            // The device time counts as readable when some parameter carries CurrentDateAndTime,
            // the same parameter GetDate reads.
            return workspace.Parameters.FirstOrDefault(item => item.HasAttribute(ParameterAttributes.CurrentDateAndTime)) != null;
        }

        /// <summary>Check if the device time can be set.</summary>
        public virtual bool CanSetTime(IParametersManager workspace)
        {
            // Setting the time needs all three attribute parameters, matching the check SetTime
            // makes before writing anything.
            var timeZoneParameter = workspace.Parameters.FirstOrDefault(item => item.HasAttribute(ParameterAttributes.TimeZone));
            var dateTimeParameter = workspace.Parameters.FirstOrDefault(item => item.HasAttribute(ParameterAttributes.DateAndTime));
            var syncParameter = workspace.Parameters.FirstOrDefault(item => item.HasAttribute(ParameterAttributes.SyncDateAndTime));

            return timeZoneParameter != null && dateTimeParameter != null && syncParameter != null;
        }

        /// <summary>Set the current time to the device.</summary>
        public virtual bool SetCurrentTime()
        {
            // Sends the current UTC time together with the local time zone of this computer,
            // through the workspace parameters.
            return SetTime(DateTime.UtcNow, TimeZoneInfo.Local, Workspace);
        }

        /// <summary>Returns the date read from the device, if any.</summary>
        public DateTime? GetDate(IParametersManager workspace)
        {
            // Returns null when no parameter carries CurrentDateAndTime or its text does not
            // parse, since TryParse reports failure as a non-empty error string.
            var dateParameter = workspace.Parameters.FirstOrDefault(item => item.HasAttribute(ParameterAttributes.CurrentDateAndTime));

            if (!string.IsNullOrWhiteSpace(DataTypeFormatterDateAndTime.Instance.TryParse(dateParameter?.Value, out DateTime date)))
            {
                return null;
            }

            return date;
        }

        /// <summary>Set the given time and time zone to the device.</summary>
        public bool SetTime(DateTime dateToSet, TimeZoneInfo timeZone, IParametersManager workspace)
        {
            var timeZoneParameter = workspace.Parameters.FirstOrDefault(item => item.HasAttribute(ParameterAttributes.TimeZone));
            var dateTimeParameter = workspace.Parameters.FirstOrDefault(item => item.HasAttribute(ParameterAttributes.DateAndTime));
            var syncParameter = workspace.Parameters.FirstOrDefault(item => item.HasAttribute(ParameterAttributes.SyncDateAndTime));

            if (timeZoneParameter == null || dateTimeParameter == null || syncParameter == null)
            {
                return false;
            }

            // Each write goes through CmdParameterChanged, which acts on SelectedParameter, so the
            // selection is moved to each parameter in turn and restored at the end, also on the
            // failed read path.
            var previousSelection = SelectedParameter;

            // Time zone
            SelectedParameter = timeZoneParameter;
            // The time zone is written as the POSIX time zone string produced by
            // IPosixZoneService.
            timeZoneParameter.Value = IoC.Instance.Resolve<IPosixZoneService>().GetPosixString(timeZone);
            CmdParameterChanged?.Execute("Value");

            // Date and time
            SelectedParameter = dateTimeParameter;
            // Date and time are written in the fixed yyyy-MM-dd-HH:mm:ss text form.
            dateTimeParameter.Value = dateToSet.ToString("yyyy-MM-dd-HH:mm:ss");
            CmdParameterChanged?.Execute("Value");

            // Toggle the synchronization flag
            SelectedParameter = syncParameter;
            ValueUnion? syncValue;
            // The sync flag is inverted rather than set, so every call changes it: a cached value
            // is used when present, otherwise it is read from the watch, and a failed read returns
            // false after zone and time were already written.
            if (!syncParameter.ValueUnion.HasValue)
            {
                if (!syncParameter.Watch.Read(out syncValue))
                {
                    SelectedParameter = previousSelection;
                    return false;
                }
            }
            else
            {
                syncValue = syncParameter.ValueUnion.Value;
            }

            syncParameter.Value = new ValueUnion(!syncValue.Value.BOOL).ToText(DataKind.Bool);
            CmdParameterChanged?.Execute("Value");

            SelectedParameter = previousSelection;
            return true;
        }

        /// <summary>Check if any parameter has a unit of measure.</summary>
        public bool CanChangeUoM(IParametersManager workspace)
        {
            // A null workspace or parameter list gives false instead of an exception.
            return workspace?.Parameters?.Any(parameter => parameter.UoM != null) ?? false;
        }

        /// <summary>Add a new configuration and make it active.</summary>
        protected Configuration AddConfiguration(string name, IEnumerable<ParameterData> parametersData, ApplicationInfo info = null, ConfigurationType type = ConfigurationType.Personal)
        {
            // Only cloned configurations keep their type
            if (type != ConfigurationType.Cloned)
            {
                // Only Cloned survives; any other requested type, including the Personal default,
                // is replaced by GetDefaultConfigurationType, which is Factory in the base.
                type = GetDefaultConfigurationType();
            }

            Configuration configuration = new Configuration(new ConfigurationData(name)
            {
                Type = type,
                Parameters = parametersData.ToArray(),
                Info = info
            }, this.Workspace);

            // The new configuration is added and then made active, which loads its values into the
            // parameters through OnActiveConfigurationChanged.
            this.Workspace.AddConfiguration(configuration);
            this.ActiveConfiguration = configuration;

            return configuration;
        }

        /// <summary>Execute the given action while the monitoring is suspended.</summary>
        protected void DoActionSuspendingMonitoring(Action action)
        {
            // The set of watches being monitored is captured first, so only those are switched
            // back on afterwards and watches that were off stay off.
            var monitoredParameters = Workspace.Parameters.Where(item => item.Watch != null && item.Watch.IsMonitored).ToArray();

            // Suspend monitoring
            SetMonitoring(monitoredParameters, false);
            Monitoring?.Stop();

            action?.Invoke();

            // Resume monitoring
            SetMonitoring(monitoredParameters, true);
            // Charts are started again after the action even if they were not running before it.
            Monitoring?.Start();
        }

        /// <summary>Returns the given tag, adding it in alphabetical order when missing.</summary>
        protected ParameterTag GetOrAddTag(string tag)
        {
            // Null or empty text yields null and adds no tag.
            if (string.IsNullOrEmpty(tag))
            {
                return null;
            }

            var parameterTag = AvailableTags.FirstOrDefault(item => item.Name == tag);
            if (parameterTag == null)
            {
                parameterTag = new ParameterTag(tag);

                // A new tag is inserted before the first existing name that compares greater,
                // keeping string.Compare order: with Alarm and Motor present, Drive goes to index
                // 1, and a name greater than all is appended.
                int index = AvailableTags.IndexOf(item => string.Compare(tag, item.Name) < 0);
                if (index != -1)
                {
                    AvailableTags.Insert(index, parameterTag);
                }
                else
                {
                    AvailableTags.Add(parameterTag);
                }
            }

            return parameterTag;
        }

        /// <summary>Import the given configuration data in the workspace.</summary>
        protected virtual bool ImportConfiguration(ConfigurationData configuration)
        {
            DiagnosticsContainer diagnostics;

            // Ask configuration name
            string name = RequestConfigurationName(configuration.Name);
            // An empty or cancelled name ends the import with false, with nothing added and no
            // dialog shown.
            if (string.IsNullOrEmpty(name))
            {
                diagnostics = new DiagnosticsContainer();
                diagnostics.AddMessage(CommissioningStrings.ConfigNotSpecified, null, null, null);
                return false;
            }

            // Migrate and add it
            ConfigurationData migratedConfiguration = MigrateConfiguration(configuration, out diagnostics);
            // The added configuration uses the migrated parameters and type with the Info of the
            // file as read; AddConfiguration then keeps the type only if it is Cloned.
            AddConfiguration(name, migratedConfiguration.Parameters, configuration.Info, migratedConfiguration.Type);

            // The success message is added last, so ShowDiagnostics uses it as the headline, while
            // migration warnings or errors still make it save a report.
            diagnostics.AddMessage(CommissioningStrings.ConfigImported, null, null, null);
            ShowDiagnostics(diagnostics, "Import Configuration", migratedConfiguration.Name);

            return true;
        }

        /// <summary>Load the parameters layout of the target.</summary>
        protected void LoadParametersLayout(RuntimeTarget target, bool startMonitoring = true)
        {
            // Only the layout named Parameters is used; without it no watches are created.
            CommissioningLayoutInfo layoutInfo = Workspace.GetLayout("Parameters");
            if (layoutInfo != null)
            {
                LoadCommissioningLayout(target, layoutInfo, startMonitoring);
            }
        }

        /// <summary>Create the watches of the parameters of the given layout.</summary>
        protected void LoadCommissioningLayout(RuntimeTarget target, CommissioningLayoutInfo layoutInfo, bool startMonitoring = true)
        {
            foreach (ParameterLayoutInfo parameterLayout in layoutInfo.Parameters)
            {
                var parameter = Workspace.GetParameter(parameterLayout.Name);
                if (parameter != null)
                {
                    // Layout entries without a matching workspace parameter are skipped; each
                    // match gets a new watch on the target, monitored or not according to
                    // startMonitoring.
                    parameter.Watch = new ParameterWatch(target, parameter.Data, parameterLayout) { IsMonitored = startMonitoring };
                }
            }
        }

        /// <summary>Load the tags of the workspace parameters.</summary>
        protected virtual void LoadTags()
        {
            foreach (var parameter in Workspace.Parameters)
            {
                // Every tag name of each parameter is resolved through GetOrAddTag, so
                // AvailableTags holds each distinct name once and parameters share the same tag
                // objects.
                foreach (string tag in parameter.Data.Tags)
                {
                    ParameterTag parameterTag = GetOrAddTag(tag);
                    parameter.Tags.Add(parameterTag);
                }
            }
        }

        /// <summary>Convert the values of the given configuration to the workspace parameters.</summary>
        protected ConfigurationData MigrateConfiguration(ConfigurationData configuration, out DiagnosticsContainer diagnostics)
        {
            diagnostics = new DiagnosticsContainer();
            var parametersData = new List<ParameterData>();

            // Values are kept only for parameters that exist in the workspace; all others are
            // dropped without any diagnostic.
            foreach (ParameterData parameterData in configuration.Parameters)
            {
                var parameter = Workspace.GetParameter(parameterData.Name);
                if (parameter != null)
                {
                    // TryConvertValue fills value with the result in the parameter's kind and
                    // convertedValue with the value as first detected from the text.
                    if (TryConvertValue(parameterData.Value, parameter.DataKind, out ValueUnion value, out ValueUnion convertedValue))
                    {
                        DataKind dataKind = parameter.DataKind;
                        // Durations are formatted as floats, matching the way TryConvertValue
                        // parses them.
                        if (parameter.DataKind.MatchWith(DataKindInfo.Duration))
                        {
                            dataKind = DataKind.Float;
                        }

                        string formattedValue = Parameter.FormatValue(value, dataKind);
                        parametersData.Add(new ParameterData() { Name = parameterData.Name, Value = formattedValue });

                        // A warning is raised only when conversion changed the detected value and
                        // the new text differs from the source beyond letter case; a failed
                        // conversion records an error and leaves the parameter out.
                        if (!convertedValue.Equals(value) && !formattedValue.Equals(parameterData.Value, StringComparison.OrdinalIgnoreCase))
                        {
                            diagnostics.AddWarning(CommissioningStrings.ConfigMigrateValueConverted, parameterData.Name, parameterData.Value, formattedValue);
                        }
                    }
                    else
                    {
                        diagnostics.AddError(CommissioningStrings.ConfigMigrateUnableToConvert, parameterData.Name, parameterData.Value, null);
                    }
                }
            }

            // Name, Info and Type are copied from the source; only the parameter list is rebuilt.
            return new ConfigurationData()
            {
                Name = configuration.Name,
                Parameters = parametersData.ToArray(),
                Info = configuration.Info,
                Type = configuration.Type
            };
        }

        /// <summary>Execute a parameters operation as a loading operation.</summary>
        protected Task ProcessParametersOperationAsync(LoadingOperation operation, Action action = null, WorkspaceContext context = WorkspaceContext.None)
        {
            // Runs the whole refresh, lock included, inside a loading operation and returns the
            // task from LoadingService.
            return LoadingService.ExecuteOperationAsync(operation, () => ProcessParametersOperation(action, context));
        }

        /// <summary>Execute an action on the parameters, then refresh the visible parameters.</summary>
        protected void ProcessParametersOperation(Action action = null, WorkspaceContext context = WorkspaceContext.None)
        {
            // Calls nest: a C# lock is reentrant on the same thread, and a nested call finds
            // RaiseListChangedEvents already false, so it only runs its action and leaves the
            // rebuild to the outermost call, as when the ActiveConfiguration setter runs inside
            // another operation.
            lock (SyncRoot)
            {
                bool updateParameters = VisibleParameters.RaiseListChangedEvents;
                if (updateParameters)
                {
                    // A None argument means keep the current context; CurrentContext itself reads
                    // None while the action runs.
                    if (context == WorkspaceContext.None)
                    {
                        context = CurrentContext;
                    }

                    CurrentContext = WorkspaceContext.None;
                    VisibleParameters.RaiseListChangedEvents = false;

                    // The old manager's handler is removed for the duration, so changes made by
                    // the action do not start a second refresh through OnParametersChanged.
                    if (parametersManager != null)
                    {
                        parametersManager.ParametersChanged -= OnParametersChanged;
                    }
                }

                bool updateComparedItems = ComparedItems.RaiseListChangedEvents;
                if (updateComparedItems)
                {
                    ComparedItems.RaiseListChangedEvents = false;
                }

                action?.Invoke();

                if (updateParameters)
                {
                    // The manager is chosen again after the action, since the action may have
                    // changed the profile or context, and only the new one is subscribed.
                    parametersManager = GetParametersManager(context);
                    if (parametersManager != null)
                    {
                        parametersManager.ParametersChanged += OnParametersChanged;
                    }

                    IEnumerable<Parameter> parameters;
                    // The profile named ReservedPriberoProfile sees every parameter; any other
                    // profile hides those with SyncWithDevice or CanHideUI.
                    if (ActiveProfile.Name == "ReservedPriberoProfile")
                    {
                        parameters = parametersManager.Parameters;
                    }
                    else
                    {
                        parameters = parametersManager.Parameters.Where(item => !item.HasAttribute(ParameterAttributes.SyncWithDevice) && !item.HasAttribute(ParameterAttributes.CanHideUI));
                    }

                    var visibleParameters = FilterVisibleParameters(parameters);
                    // The Configurations context keeps only PriberoStored parameters and makes the
                    // rows shown so far re-read ConfigurationValue; other contexts clear
                    // ConfigurationValue errors on those rows.
                    if (context == WorkspaceContext.Configurations)
                    {
                        visibleParameters = visibleParameters.Where(item => item.HasAttribute(ParameterAttributes.PriberoStored));
                        VisibleParameters.ForEach(p => p.OnPropertyChanged("ConfigurationValue"));
                    }
                    else
                    {
                        VisibleParameters.ForEach(p => p.SetPropertyError("ConfigurationValue", null));
                    }

                    // The bound list is updated in place from the filtered sequence, then
                    // notifications are re-enabled and one reset is raised on the UI thread.
                    BindingListUtils.Update(VisibleParameters, visibleParameters);
                    VisibleParameters.RaiseListChangedEvents = true;
                    DispatcherService.ExecuteOnUiThread(VisibleParameters.ResetBindings);

                    // The resolved context is published last, after the list is ready.
                    CurrentContext = context;

                    // Chart watches are restored only with an open workspace and an online target,
                    // and InitChartsParameters runs its body once per connection.
                    if (Workspace != null && Workspace.IsOpen && IsOnLine)
                    {
                        InitChartsParameters();
                    }
                }

                // ComparedItems gets the same pause-and-reset treatment, so rows added inside the
                // action appear in a single reset.
                if (updateComparedItems)
                {
                    ComparedItems.RaiseListChangedEvents = true;
                    DispatcherService.ExecuteOnUiThread(ComparedItems.ResetBindings);
                }
            }
        }

        /// <summary>Ask the user for a new configuration name.</summary>
        protected string RequestConfigurationName(string suggestedName = null)
        {
            string defaultName;
            int index = 1;
            // The default is the first free name formed by appending a counter starting at 1: with
            // base Cfg and Cfg1 taken, the default becomes Cfg2. Without a suggestion the
            // localized Configuration string is the base.
            do
            {
                defaultName = $"{suggestedName ?? CommissioningStrings.Configuration}{index++}";
            }
            while (Workspace.GetConfiguration(defaultName) != null);

            return DialogService.RequestInput(new DialogInputSettings(
                CommissioningStrings.NewConfiguration,
                CommissioningStrings.NewConfiguration,
                defaultName,
                name =>
                {
                    // The validator rejects empty names and names already used by a configuration;
                    // callers treat a null or empty result as a cancel.
                    if (string.IsNullOrEmpty(name))
                    {
                        return ComponentsStrings.InvalidCharactersInName;
                    }

                    if (Workspace.GetConfiguration(name) != null)
                    {
                        return string.Format(CommissioningStrings.LocalConfigurationAlreadyExist, name);
                    }

                    return null;
                }));
        }

        /// <summary>Retrieve the commissioning info from the target.</summary>
        protected CommissioningInfo RetrieveCommissioningInfo(RuntimeTarget target, LoadingOperation operation)
        {
            // An empty path means the commissioning info block could not be obtained; ApplyClone
            // treats the resulting null as failure.
            string filePath = target.GetOrUploadBlock(955, 1, ".stc", operation);
            if (string.IsNullOrEmpty(filePath))
            {
                return null;
            }

            return CommissioningInfo.Load(filePath);
        }

        /// <summary>Retrieve the profiles from the target.</summary>
        protected ProfileData[] RetrieveProfiles(RuntimeTarget target, LoadingOperation operation)
        {
            // Profiles arrive as a tar archive with one secured profile per entry; no archive
            // yields an empty array rather than null.
            string filePath = target.GetOrUploadBlock(955, 2, ".tar", operation);
            if (string.IsNullOrEmpty(filePath))
            {
                return new ProfileData[0];
            }

            var profiles = new List<ProfileData>();
            foreach (TarFile file in new TarArchive(filePath).Files)
            {
                profiles.Add(SecuredData<ProfileData>.Load(file.Content));
            }

            return profiles.ToArray();
        }

        /// <summary>Retrieve the languages from the target.</summary>
        protected LanguageData[] RetrieveLanguages(RuntimeTarget target, LoadingOperation operation)
        {
            // Languages come in the same archive form, one entry per language, each loaded without
            // the SecuredData wrapper used for profiles.
            string filePath = target.GetOrUploadBlock(955, 4, ".tar", operation);
            if (string.IsNullOrEmpty(filePath))
            {
                return new LanguageData[0];
            }

            var languages = new List<LanguageData>();
            foreach (TarFile file in new TarArchive(filePath).Files)
            {
                languages.Add(LanguageData.Load(file.Content));
            }

            return languages.ToArray();
        }

        /// <summary>Store the configuration value of the parameter in the given configuration.</summary>
        protected void SetConfigurationValue(Configuration configuration, Parameter parameter)
        {
            // Parameters without PriberoStored are never written to a configuration, and the
            // workspace is not marked modified for them.
            if (!parameter.HasAttribute(ParameterAttributes.PriberoStored))
            {
                return;
            }

            ConfigurationParameter configurationParameter = configuration.GetParameter(parameter.Name);
            // An empty configuration value removes the entry; a non-empty one updates it, creating
            // the entry on first use.
            if (string.IsNullOrEmpty(parameter.ConfigurationValue))
            {
                // Empty value: remove it from the configuration
                if (configurationParameter != null)
                {
                    configuration.RemoveParameter(parameter.Name);
                }
            }
            else
            {
                if (configurationParameter == null)
                {
                    configurationParameter = new ConfigurationParameter(parameter);
                    configuration.AddParameter(configurationParameter);
                }

                configurationParameter.Value = parameter.ConfigurationValue;

                // Validate again the parameters whose limits depend on this one
                foreach (var cfgPar in configuration.Parameters.Where(p => (p.Min != null && p.Min.Name == configurationParameter.Name) || (p.Max != null && p.Max.Name == configurationParameter.Name)))
                {
                    // Entries whose Min or Max refer to this parameter are revalidated with their
                    // current configuration value, looked up in the manager last chosen by
                    // ProcessParametersOperation, and a linked parameter that now fails is
                    // selected. Editing SpeedMax, for example, revalidates Speed when Speed's Max
                    // is SpeedMax.
                    var linkedParameter = parametersManager.Parameters.FirstOrDefault(p2 => p2.Name == cfgPar.Name);
                    if (linkedParameter != null)
                    {
                        linkedParameter.ParseAndConvertValue("ConfigurationValue", linkedParameter.ConfigurationValue, true);
                        if (linkedParameter.ObjectHasErrors)
                        {
                            SelectedParameter = linkedParameter;
                        }
                    }
                }
            }

            // Reached for every stored parameter, removals included.
            Workspace.OnParameterModified(parameter);
        }

        /// <summary>
        /// Turns monitoring on for every workspace parameter with a watch; StopMonitoring does the
        /// reverse, and SetMonitoring skips parameters without one.
        /// </summary>
        protected void StartMonitoring()
        {
            SetMonitoring(Workspace.Parameters, true);
        }

        protected void StopMonitoring()
        {
            SetMonitoring(Workspace.Parameters, false);
        }

        /// <summary>
        /// Clears the monitoring state kept by the target, apart from the per-watch flags.
        /// </summary>
        protected void ClearMonitoring(RuntimeTarget target)
        {
            target.ClearMonitoring();
        }

        /// <summary>
        /// Rebinds each RuntimeWatch to the given target; watches of other types are left as they
        /// are.
        /// </summary>
        protected void UpdateMonitoring(RuntimeTarget target)
        {
            Workspace.Parameters.ForEach(p => (p.Watch as RuntimeWatch)?.Update(target));
        }

        protected void SetMonitoring(IEnumerable<Parameter> parameters, bool enable)
        {
            foreach (var parameter in parameters)
            {
                if (parameter.Watch != null)
                {
                    parameter.Watch.IsMonitored = enable;
                }
            }
        }

        #endregion

        #region Applyconfiguration Progress

        /// <summary>Apply config to device process event.</summary>
        private void OnApplyConfigurationProcess(object sender, ConfigurationManager.ProcessInfo e)
        {
            // Runs for every ConfigurationManager process step and does nothing unless the active
            // target is an online RuntimeTarget.
            var target = TargetsManager.ActiveTarget as RuntimeTarget;

            if (target?.OnLine != true)
            {
                return;
            }

            switch (e.Status)
            {
                // Start apply configuration
                case ConfigurationManager.ProcessStatus.Start:
                {
                    // Request for master permission
                    DateTime started = DateTime.Now;
                    // At Start the write event is opened on the master, then the semaphore is
                    // polled until the write slot is no longer Busy, a read fails or the user
                    // decides; if opening the event fails the handler returns without setting
                    // Abort.
                    SemaphoreStates permission = SemaphoreStates.Free;
                    IDialog permissionDialog = null;

                    if (!string.IsNullOrEmpty(target.Master.StartIDEEvent(EventIds.WriteToMaster)))
                    {
                        return;
                    }

                    while (true)
                    {
                        // Prepare dialog...
                        if (permissionDialog == null && DateTime.Now.Subtract(started).TotalSeconds > 2)
                        {
                            // Show dialog
                            var dialogSettings = new DialogMessageSettings(
                                string.Format(CommissioningStrings.ApplyCfgPermissionWait_0_1, CommissioningStrings.ApplyCfgAbort, CommissioningStrings.ApplyCfgBypass),
                                CommissioningStrings.ApplyCfgPermissionWaitTitle,
                                DialogMessageType.warning,
                                DialogButton.ignoreAbort,
                                null,
                                CommissioningStrings.ApplyCfgBypass, CommissioningStrings.ApplyCfgAbort) { HasCloseButton = false };

                            // The non-modal bypass-or-abort dialog appears only after more than
                            // two seconds of waiting; before that the loop just polls.
                            permissionDialog = DialogService.NonModalShowMessage(dialogSettings);

                            // Bring the dialog to the foreground
                            permissionDialog?.AppearForeground();
                        }

                        // Failing to read the semaphore states aborts the apply.
                        if (!string.IsNullOrEmpty(target.Master.GetIDESemaphore(out var semaphoreStates)))
                        {
                            // Abort, it was impossible to get the semaphore states
                            e.Abort = true;
                            break;
                        }

                        // Check writeToMaster and getplc perms (commissioning)
                        permission = semaphoreStates.ElementAtOrDefault((int)EventIds.WriteToMaster);
                        // A states array too short to contain the write slot ends the wait with
                        // the default state returned by ElementAtOrDefault.
                        if (semaphoreStates.Length <= (int)EventIds.WriteToMaster)
                        {
                            break;
                        }

                        // While Busy, the dialog result is checked: Ignore ends the wait and
                        // proceeds, Abort cancels, and with no choice yet the loop waits one
                        // second and polls again.
                        if (permission == SemaphoreStates.Busy)
                        {
                            // Check result (if it was closed...)
                            if (permissionDialog != null)
                            {
                                // Already have permission...
                                if (permissionDialog.Result == DialogResult.ignore)
                                {
                                    break;
                                }

                                if (permissionDialog.Result == DialogResult.abort)
                                {
                                    // Abort
                                    e.Abort = true;
                                    break;
                                }
                                // Lets wait 1 second and ask agan
                            }
                            // Wait before retry
                            TaskUtils.Delay(1000);
                        }

                        // Any state other than Busy ends the loop.
                        if (permission != SemaphoreStates.Busy)
                        {
                            break;
                        }
                    }

                    // Remove dialog
                    permissionDialog?.Disappear();

                    // When the loop ends with the state Free, the user is asked once more, and
                    // choosing abort sets Abort.
                    if (permission == SemaphoreStates.Free)
                    {
                        // Ask user if continue or abort...
                        var dialog = new DialogMessageSettings(
                            string.Format(CommissioningStrings.ApplyCfgPermissionDenied, CommissioningStrings.ApplyCfgAbort, CommissioningStrings.ApplyCfgBypass),
                            CommissioningStrings.ApplyCfgPermissionDeniedTitle,
                            DialogMessageType.warning,
                            DialogButton.ignoreAbort,
                            null,
                            CommissioningStrings.ApplyCfgBypass, CommissioningStrings.ApplyCfgAbort) { HasCloseButton = false };

                        if (DialogService.ShowMessage(dialog) == DialogResult.abort)
                        {
                            e.Abort = true;
                        }
                    }

                    break;
                }
                // End apply configuration
                case ConfigurationManager.ProcessStatus.End:
                // End, Abort and Error all close the write event on the master.
                case ConfigurationManager.ProcessStatus.Abort:
                case ConfigurationManager.ProcessStatus.Error:
                {
                    target.Master.EndIDEEvent(EventIds.WriteToMaster);
                    break;
                }
            }

            // Check for abort
            if (e.Abort)
            {
                // A requested abort also closes the event here, whichever step set it.
                target.Master.EndIDEEvent(EventIds.WriteToMaster);
            }
        }

        #endregion

        #region Charts inits and parameterrs

        /// <summary>
        /// Runs once per connection and does real work only when chart names were loaded; otherwise
        /// it only sets the flag.
        /// </summary>
        private void InitChartsParameters()
        {
            // Check if it needs to be initializad
            if (this.chartParametersInialized)
            {
                return;
            }

            if (this.chartParameters != null)
            {
                // The loop walks a copy, so a replacement of chartParameters by
                // Monitoring_OnParameterListChanged during the watch changes does not affect it.
                WorkspaceUserOptionsData.ChartsUserOptionsData.ChartParameter[] chartParametersCopy = this.chartParameters.ToArray();

                // We have to store it
                this.Monitoring.ClearWatches();
                foreach (var chartParameter in chartParametersCopy)
                {
                    // Only names found among the visible parameters and owning a watch are
                    // charted, each with its unit of measure.
                    var parameter = VisibleParameters.FirstOrDefault(p => p.Name == chartParameter.Name);
                    if (parameter?.Watch != null)
                    {
                        this.Monitoring.AddWatch(parameter.Name, parameter.Watch, parameter.UoM);
                    }
                }

                // Removing before adding keeps a single subscription across reconnections.
                this.Monitoring.OnParameterListChanged -= this.Monitoring_OnParameterListChanged;
                this.Monitoring.OnParameterListChanged += this.Monitoring_OnParameterListChanged;
            }

            this.chartParametersInialized = true;
        }
        #endregion

        private void SaveSystemErrors(RuntimeTarget target)
        {
            // Values not filled below stay at these empty defaults in the saved record, for
            // example when the device returns no project info.
            Guid projectGuid = Guid.Empty;
            string projectName = string.Empty;
            string version = string.Empty;
            uint projectCrc = 0;

            // Project id and binary CRC come from the device; name and version come from the
            // workspace info when present, otherwise from application metadata uploaded from the
            // device.
            if (string.IsNullOrEmpty(target.Master.GetProjectInfo(out var projectInfo)))
            {
                projectGuid = projectInfo.ProjectId;
                projectCrc = projectInfo.BinaryCrc;
            }

            if (this.Workspace.Info != null)
            {
                projectName = this.Workspace.Info.Name;
                version = this.Workspace.Info.Version;
            }
            else if (string.IsNullOrEmpty(target.Master.FullUpload(UploadTypes.Etc, out var fileContent, () => false, (i, c) => { }, 953, 14, 0)))
            {
                var metadata = new BinaryAppMeta(fileContent);
                projectName = metadata.Name;
                version = metadata.GetFormattedVersion();
            }

            // The error history result is not checked; the held last error is used only when its
            // option read reported no error and returned a value.
            target.Master.GetSysErrLog(out var systemErrorsInfo);

            string lastErrorResult = target.Master.GetRTOption(RTOptions.SYSTEM_ERROR_IN_HOLD, out var lastErrorInHold);

            var systemErrorsData = new SystemErrorsData()
            {
                ProjectInfo = new SystemErrorsProjectData()
                {
                    Guid = projectGuid,
                    Name = projectName,
                    Version = version,
                    Crc = projectCrc,
                },
                BootVersion = target.DevBootVer,
                FirmwareVersion = target.DevFwVer,
                UID = target.DevUniqueID,
                LogTimeStamp = DateTime.UtcNow.ToString()
            };

            if (systemErrorsInfo.SystemErrors?.Count > 0)
            {
                // Each history entry becomes one record holding its time key, error text and code.
                systemErrorsData.History = systemErrorsInfo.SystemErrors.Select(e => new SystemErrorData()
                {
                    Time = e.Key,
                    Error = e.Value.Key,
                    ErrorCode = e.Value.Value
                }).ToArray();
            }

            if (string.IsNullOrEmpty(lastErrorResult) && lastErrorInHold != null)
            {
                var lastErrorInHoldInfo = (LastErrorInfo)lastErrorInHold;
                systemErrorsData.LastError = new LastSystemErrorData()
                {
                    Time = lastErrorInHoldInfo.Time,
                    Error = CommErrorCodes.ConvertTargetErr(lastErrorInHoldInfo.Errorcode),
                    ErrorCode = (uint)lastErrorInHoldInfo.Errorcode,
                    PouInfo = new SystemErrorsPouData()
                    {
                        PouId = lastErrorInHoldInfo.PouId,
                        PouOffset = lastErrorInHoldInfo.PouOffset
                    }
                };
            }

            // The record is written as XML to the fixed DeviceSystemErrorFilePath.
            systemErrorsData.ToXml(CommissioningConstants.DeviceSystemErrorFilePath, true, false, false);
        }

        /// <summary>Handle charts parameters list modifications.</summary>
        private void Monitoring_OnParameterListChanged(object sender, EventArgs e)
        {
            // Keeps chartParameters equal to the names of the current chart watches, taken from
            // each watch's ToString, so StoreUserSettings saves the chart selection as it stands.
            this.chartParameters = this.Monitoring.Watches.Select(w => new WorkspaceUserOptionsData.ChartsUserOptionsData.ChartParameter()
            {
                Name = w.ToString()
            }).ToArray();
        }
        /// <summary>
        /// SHA-256 of the UTF-8 bytes, Base64-encoded; the same input always gives the same
        /// 44-character text, which CheckCloningPermission compares with the profile's stored
        /// value.
        /// </summary>
        protected static string HashCloningPassword(string password) => Convert.ToBase64String(SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(password)));


        #region Actions

        #region Actions -> User settings

        /// <summary>Load user settings.</summary>
        protected virtual void LoadUserSettings()
        {
        }

        /// <summary>Save user settings.</summary>
        protected virtual void SaveUserSettings()
        {
        }

        /// <summary>Load the portion of the user settings.</summary>
        protected void LoadUserSettings(string userSettingsFilePath)
        {
            // Check file
            if (!File.Exists(userSettingsFilePath))
            {
                // A missing file leaves the current settings untouched.
                return;
            }

            // Read or parse failures are swallowed, leaving chartParameters as it was.
            try
            {
                // Read the settings and apply
                WorkspaceUserOptionsData userSettings = XmlUtils.FromXml<WorkspaceUserOptionsData>(File.ReadAllBytes(userSettingsFilePath));
                this.ApplyUserSettings(userSettings);
            }
            catch
            {
                // Fail safe
            }
        }

        /// <summary>Apply the user settings.</summary>
        protected void ApplyUserSettings(WorkspaceUserOptionsData userSettings)
        {
            // Null settings are ignored; otherwise the stored chart names replace the current
            // ones.
            if (userSettings != null)
            {
                // Load the user settings of the Workspace Manager
                this.chartParameters = userSettings.Charts.Parameters;
            }
        }

        /// <summary>Stores the user settings.</summary>
        protected WorkspaceUserOptionsData StoreUserSettings(WorkspaceUserOptionsData userSettings = null)
        {
            // Prepare user settings
            if (userSettings == null)
            {
                // Without a given object a new one is created; chart names are written into it and
                // it is returned for the caller to save.
                userSettings = new WorkspaceUserOptionsData();
            }

            // Store charts options...
            userSettings.Charts.Parameters = this.chartParameters;

            return userSettings;
        }

        #endregion

        #region Actions

        /// <summary>Show the settings dialog.</summary>
        protected void Settings()
        {
            // A new settings view-model is created on every call, and a unit change clears chart
            // data recorded in the previous units.
            SettingsViewModel settings = new SettingsViewModel(Workspace);
            settings.OnUomChanged += Settings_OnUomChanged;
            settings.AppearDialog();
        }

        /// <summary>The conversion zone changed: the charted values, converted to the previous units, are cleared.</summary>
        private void Settings_OnUomChanged(object sender, EventArgs e)
        {
            Monitoring.ClearWatchesDataAsync();
        }

        /// <summary>Add a new local configuration.</summary>
        private void AddConfiguration()
        {
            // A blank configuration is created; the Personal type passed here is replaced by the
            // default type inside AddConfiguration.
            string name = RequestConfigurationName();
            if (name != null)
            {
                this.AddConfiguration(name, Enumerable.Empty<ParameterData>(), null, ConfigurationType.Personal);
            }
        }

        /// <summary>Add a new language.</summary>
        private void AddLanguage()
        {
            // Ask the language name
            string languageName = DialogService.RequestInput(new DialogInputSettings(
                CommissioningStrings.AddLanguage,
                CommissioningStrings.AddLanguage,
                string.Empty,
                value =>
                {
                    // The validator rejects only existing names; an empty or cancelled input then
                    // returns without adding anything.
                    if (Workspace.GetLanguage(value) != null)
                    {
                        return string.Format(CommissioningStrings.LanguageAlreadyExists, value);
                    }

                    return null;
                }));

            // Check
            if (string.IsNullOrEmpty(languageName))
            {
                return;
            }

            // Create the language
            Language newLanguage = Language.Parse(new LanguageData() { Name = languageName });
            // The new language becomes active at once, so parameter descriptions are taken from it
            // immediately.
            this.Workspace.AddLanguage(newLanguage);
            this.ActiveLanguage = newLanguage;

            // PRIBERO user
            if (this.IsPriberoUser)
            {
                // Ask user if translate...
                DialogResult result = DialogService.ShowMessage(new DialogMessageSettings(
                    CommissioningStrings.AutoTranslateLanguageQ,
                    CommissioningStrings.AutoTranslateLanguage,
                    DialogMessageType.question,
                    DialogButton.yesNoCancel));

                // Automatic translation is offered only when IsPriberoUser is true and runs only
                // on a Yes answer.
                if (result == DialogResult.yes)
                {
                    // Auto translate
                    TranslateLanguage(newLanguage);
                }
            }
        }

        /// <summary>Apply the given configuration to the device.</summary>
        protected void ApplyConfigurationAsync(Configuration configuration)
        {
            LoadingOperation waitOperation = new LoadingOperation(
                ComponentsStrings.LoadingPleaseWait,
                CommissioningStrings.ApplyConfiguration,
                1000,
                -1);

            // The apply, which shows its own diagnostics, runs inside the loading operation.
            LoadingService.ExecuteOperationAsync(
                waitOperation,
                () => ApplyConfiguration(configuration));
        }

        /// <summary>Apply a configuration file.</summary>
        private void ApplyConfigurationFromFile(bool clonedConfiguration)
        {
            var operationName = CommissioningStrings.ApplyConfiguration;
            var fileExtension = ".stconfiguration";
            var ext = CommissioningStrings.Configuration;

            // The clone variant expects .stclone files of type Cloned; the other expects
            // .stconfiguration files of type Factory.
            if (clonedConfiguration)
            {
                operationName = CommissioningStrings.ApplyCloneConfig;
                fileExtension = ".stclone";
                ext = CommissioningStrings.Clone;
            }
            // Ask for config file
            string fileName = DialogService.BrowseFile(new DialogFileSettings(
                operationName,
                defaultExtension: fileExtension,
                extensionDescription: ext))?.FirstOrDefault();

            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            ConfigurationData file = null;
            string loadErrorString = null;
            try
            {
                // Any load exception becomes an invalid-format error; a file of the wrong type is
                // rejected with its own message, and both are logged before the dialog.
                file = SecuredData<ConfigurationData>.Load(fileName);
            }
            catch
            {
                loadErrorString = ComponentsStrings.InvalidFileFormat;
            }

            if (file != null)
            {
                if (clonedConfiguration)
                {
                    if (file.Type != ConfigurationType.Cloned)
                    {
                        loadErrorString = CommissioningStrings.ConfigurationMustBeClone;
                    }
                }
                else
                {
                    if (file.Type != ConfigurationType.Factory)
                    {
                        loadErrorString = CommissioningStrings.ConfigurationMustBeFactory;
                    }
                }
            }

            // Check error
            if (!string.IsNullOrEmpty(loadErrorString))
            {
                DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {CommissioningStrings.Error}:{loadErrorString}");
                DialogService.ShowMessage(new DialogMessageSettings(
                    loadErrorString,
                    ComponentsStrings.Error,
                    DialogMessageType.error));

                return;
            }

            // Check file and migrate it
            var configuration = new Configuration(MigrateConfiguration(file, out DiagnosticsContainer diagnostics), this.Workspace);
            // Migration errors are shown first and the migrated configuration is still applied, as
            // an in-memory object that is not added to the workspace.
            if (diagnostics.HasErrors)
            {
                ShowDiagnostics(diagnostics, operationName, file.Name);
            }
            // Both paths continue asynchronously, so this method returns before the device is
            // written.
            if (clonedConfiguration)
            {
                ApplyClonedConfigurationAsync(configuration);
            }
            else
            {
                ApplyConfigurationAsync(configuration);
            }

        }

        /// <summary>Set default values to the given configuration.</summary>
        protected virtual void ApplyDefaultValuesToConfiguration(Configuration configuration)
        {
            ProcessParametersOperation(() =>
            {
                // Only PriberoStored parameters that have a default value are written; all others
                // keep their configuration value.
                foreach (var parameter in Workspace.Parameters.Where(item => !string.IsNullOrEmpty(item.DefaultValue) && item.HasAttribute(ParameterAttributes.PriberoStored)))
                {
                    parameter.ConfigurationValue = parameter.DefaultValue;
                    SetConfigurationValue(configuration, parameter);
                }
            });
        }

        /// <summary>Check if the selected parameter can be edited according to profile.</summary>
        private bool CanEditParameter(string propertyName)
        {
            // Check selection
            if (SelectedParameter == null)
            {
                // With nothing selected, nothing can be edited.
                return false;
            }

            // Check selected parameter
            return CanEditParameter(SelectedParameter, propertyName);
        }

        /// <summary>Change workspace context.</summary>
        private void ChangeWorkspaceContext(WorkspaceContext context)
        {
            LoadingOperation operation = new LoadingOperation(
                ComponentsStrings.LoadingPleaseWait,
                ComponentsStrings.LoadingPleaseWait,
                1000,
                -1);
            // The switch goes through ProcessParametersOperation with the new context, which
            // rebuilds the visible list and then sets CurrentContext.
            this.ProcessParametersOperationAsync(operation, context: context);
        }

        /// <summary>Clear all the parameters of the given configurations.</summary>
        private void ClearConfiguration(Configuration configuration)
        {
            ProcessParametersOperation(() =>
            {
                foreach (var parameter in Workspace.Parameters)
                {
                    // Every configuration value is emptied, so SetConfigurationValue removes each
                    // stored entry; parameters without PriberoStored are not in the configuration
                    // anyway.
                    parameter.ConfigurationValue = string.Empty;
                    SetConfigurationValue(configuration, parameter);
                }
            });
        }

        /// <summary>Create a cloned configuration from the device values.</summary>
        private void CreateClonedConfiguration()
        {
            // Values come from SaveCloneableParameters, the cloneable parameters that currently
            // have a watch on the device.
            var cloneableParameters = SaveCloneableParameters();

            // Something wrong
            if (cloneableParameters.Any(p => string.IsNullOrEmpty(p.Value)))
            {
                // Any empty value is treated as unread, so the user is told to retry and nothing
                // is created.
                DialogService.ShowMessage(new DialogMessageSettings(
                    CommissioningStrings.UnableToReadParametersRetry,
                    ComponentsStrings.Error,
                    DialogMessageType.error));

                return;
            }

            // No cloneable at all...
            if (cloneableParameters.Length == 0)
            {
                // An empty array passes the check above, because Any is false, and is reported
                // here instead.
                DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {CommissioningStrings.Error}:{CommissioningStrings.NoCloneableParametersFound}");
                DialogService.ShowMessage(new DialogMessageSettings(
                    CommissioningStrings.NoCloneableParametersFound,
                    ComponentsStrings.Error,
                    DialogMessageType.error));

                return;
            }

            // Ask configuration name
            string name = RequestConfigurationName();
            if (name == null)
            {
                return;
            }

            // Add it
            Configuration configuration = new Configuration(new ConfigurationData(name)
            {
                Type = ConfigurationType.Cloned,
                Parameters = cloneableParameters
            }, this.Workspace);

            // Complete it with fw and boot info!
            UpdateClonedConfigurationBootAndFirmware(configuration);

            // The clone receives the device boot and firmware versions before being added and made
            // active; this reads DeviceInfo, which is set only while connected.
            this.Workspace.AddConfiguration(configuration);
            this.ActiveConfiguration = configuration;
        }

        private void DeviceRecover()
        {
            IoC.Instance.Resolve<DeviceRecoverViewModel>().Appear();
        }

        /// <summary>Export the given configuration.</summary>
        private void ExportConfiguration(Configuration configuration)
        {
            // Select export file
            string filePath = DialogService.SaveFile(new DialogFileSettings(
                CommissioningStrings.ExportConfiguration,
                configuration.Name,
                defaultExtension: configuration.Type == ConfigurationType.Cloned ? ".stclone" : ".stconfiguration",
                extensionDescription: CommissioningStrings.ConfigurationExtensionDescription));

            // Check file
            if (string.IsNullOrEmpty(filePath))
            {
                // Cancelling the save dialog exports nothing; the default extension follows the
                // configuration type.
                return;
            }

            // Save configuration to file
            ConfigurationData configurationData = this.Workspace.ExportConfiguration(configuration);
            // The workspace builds the data to export and the virtual overload writes it, so a
            // derived class can change how the file is written.
            ExportConfiguration(configurationData, filePath);
        }

        /// <summary>Integration point for derived classes.</summary>
        protected virtual void ExportConfiguration(ConfigurationData configurationData, string filePath)
        {
            configurationData.Save(filePath, true);
        }

        /// <summary>Export the values log.</summary>
        private void ExportValuesLogAsync()
        {
            // Select export file
            string filePath = DialogService.SaveFile(new DialogFileSettings(
                CommissioningStrings.ExportValuesLog,
                Workspace.Name + "-" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".csv",
                defaultExtension: ".csv"));

            // Check file
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            // Prepare operation
            LoadingOperation loadingOperation = new LoadingOperation(
                ComponentsStrings.Export,
                ComponentsStrings.Export,
                1000,
                -1);

            // Execute it
            LoadingService.ExecuteOperationAsync(loadingOperation, () =>
            {
                IEnumerable<Parameter> parametersToExport = null;
                // With a multi-selection only those parameters are exported; otherwise the visible
                // list, as it is when the operation runs.
                if (SelectedParameters.Count > 0)
                {
                    parametersToExport = SelectedParameters;
                }
                else
                {
                    parametersToExport = VisibleParameters;
                }

                // Export file
                ExportValuesLog(filePath, parametersToExport);
            });
        }

        /// <summary>Export values log to CSV.</summary>
        private void ExportValuesLog(string filePath, IEnumerable<Parameter> parameters)
        {
            // Figure out the starting time
            var startingTime = DateTime.MaxValue;
            // The time axis starts at the earliest first sample among the exported parameters; if
            // none has samples it stays at DateTime.MaxValue and the file holds only the header.
            foreach (var parameter in parameters)
            {
                if (parameter.Watch != null && parameter.Watch.Values.Count > 0)
                {
                    var modificationTime = parameter.Watch.Values.First().Time;
                    if (modificationTime < startingTime)
                    {
                        startingTime = modificationTime;
                    }
                }
            }

            // Export in a dictionary
            var csvFields = new Dictionary<string, List<string>>();

            // Try to export every second of activity
            var timings = new List<DateTime>();
            var endingTime = DateTime.Now;
            // One row per second from that start up to now, so ten minutes of recorded activity
            // give about 600 rows.
            for (var time = startingTime; time < endingTime; time = time.AddSeconds(1))
            {
                timings.Add(time);
            }

            // Export values
            foreach (var parameter in parameters)
            {
                if (parameter.Watch != null && parameter.Watch.Values.Count > 0)
                {
                    // Only parameters with samples get a value column; the header still lists
                    // every exported parameter, and the others get empty fields.
                    csvFields.Add(parameter.Name, ExportParameterValues(parameter, timings));
                }
            }

            // Save values to file
            using (var writer = new StreamWriter(filePath, false, Encoding.UTF8))
            {
                var csvConfiguration = CsvUtils.GetDefaultConfiguration();
                // Fields are separated by semicolons instead of the default delimiter.
                csvConfiguration.Delimiter = ";";
                using (var csv = new CsvWriter(writer, csvConfiguration))
                {
                    // First line: headers
                    csv.WriteField("Time");
                    foreach (var parameter in parameters)
                    {
                        csv.WriteField(parameter.Name);
                    }

                    csv.NextRecord();

                    // Values
                    for (int i = 0; i < timings.Count; i++)
                    {
                        csv.WriteField(timings[i]);

                        foreach (var parameter in parameters)
                        {
                            // Each row writes the time first, then one field per parameter in
                            // header order, so columns stay aligned.
                            if (csvFields.TryGetValue(parameter.Name, out List<string> values))
                            {
                                // Write value
                                csv.WriteField(values[i]);
                            }
                            else
                            {
                                // No value for this parameter... write empty string
                                csv.WriteField(string.Empty);
                            }
                        }

                        csv.NextRecord();
                    }
                }
            }
        }

        /// <summary>Export the values retrieved for a given parameter for the given instants.</summary>
        private List<string> ExportParameterValues(Parameter parameter, List<DateTime> timings)
        {
            var result = new List<string>();
            var values = parameter.Watch.Values.ToArray();
            // currentIndex points one past the sample in use and advances while the next sample is
            // not later, so each instant gets the last sample at or before it. Samples at 0.3 s
            // and 2.5 s with instants 0.3, 1.3, 2.3 and 3.3 give the first value three times, then
            // the second; instants before a parameter's first sample repeat that sample.
            var currentIndex = 1;

            // For each instant, take the most recent value read up to that instant
            foreach (var timing in timings)
            {
                // Find the value at the desired instant
                while (currentIndex < values.Length && values[currentIndex].Time <= timing)
                {
                    currentIndex++;
                }

                // Save resulting value
                result.Add(values[currentIndex - 1].Value.Value.ToText(parameter.DataKind));
            }

            return result;
        }

        /// <summary>Returns the number of snapshots present on the device.</summary>
        private int GetNrOfSnapshotPresent(RuntimeTarget target)
        {
            // Zero when the runtime option cannot be read or returns nothing; otherwise the
            // snapshot count reported by the device.
            if (string.IsNullOrEmpty(target.Master.GetRTOption(RTOptions.DEVICE_SNAPSHOTINFO, out var _snapshotInfo)) && _snapshotInfo != null)
            {
                return (int)((SnapshotInfo)_snapshotInfo).SnapshotNumber;
            }

            return 0;
        }

        /// <summary>Import a configuration file.</summary>
        private void ImportConfiguration()
        {
            // Ask for config file
            string fileName = DialogService.BrowseFile(new DialogFileSettings(
                CommissioningStrings.ImportConfiguration,
                null,
                null,
                new[]
                {
                    Tuple.Create(".stconfiguration", CommissioningStrings.Configuration),
                    Tuple.Create(".stclone", CommissioningStrings.Clone)
                }))?.FirstOrDefault();

            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            // Load file
            ConfigurationData file = null;
            // Load exceptions are swallowed and handled like an empty result: an error is logged
            // and shown.
            try
            {
                file = SecuredData<ConfigurationData>.Load(fileName);
            }
            catch
            {
            }

            if (file == null)
            {
                DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {ComponentsStrings.Error}:{CommissioningStrings.ErrorImportingConfiguration}");
                DialogService.ShowMessage(new DialogMessageSettings(
                    CommissioningStrings.ErrorImportingConfiguration,
                    ComponentsStrings.Error,
                    DialogMessageType.error));

                return;
            }

            // Both .stconfiguration and .stclone files are accepted here, unlike
            // ApplyConfigurationFromFile, and the type stored in the file goes on to the import.
            ImportConfiguration(file);
        }

        /// <summary>Change a parameter value.</summary>
        private void OnParameterChanged(string propertyName)
        {
            // The command parameter is the edited column name; the parameter edited is the current
            // selection.
            this.OnParameterChanged(SelectedParameter, propertyName);
        }

        /// <summary>Remove a given configuration.</summary>
        protected virtual void RemoveConfiguration(Configuration configuration)
        {
            DialogResult result = DialogService.ShowMessage(new DialogMessageSettings(
                CommissioningStrings.Remove + " '" + configuration.Name + "'?",
                CommissioningStrings.RemoveConfigurationQ,
                DialogMessageType.question,
                DialogButton.yesNoCancel));

            // Only Yes removes. If the removed configuration is active, another one becomes active
            // first, or NoConfiguration when none is left, so parameter values are reloaded before
            // removal.
            if (result == DialogResult.yes)
            {
                // Remove the configuration
                if (ActiveConfiguration == configuration)
                {
                    ActiveConfiguration = Workspace.Configurations.FirstOrDefault(item => item != configuration) ?? NoConfiguration;
                }

                this.Workspace.RemoveConfiguration(configuration);
            }
        }

        /// <summary>Remove a given language.</summary>
        private void RemoveLanguage(Language language)
        {
            // Removing the active language switches to another one, or to null when it was the
            // last, which sets every description to null.
            if (ActiveLanguage == language)
            {
                this.ActiveLanguage = Workspace.Languages.FirstOrDefault(item => item != language);
            }

            Workspace.RemoveLanguage(language);
        }

        /// <summary>Remove a given parameter.</summary>
        private void RemoveParameter(Parameter parameter)
        {
        }

        /// <summary>Save cloneable parameters.</summary>
        protected ParameterData[] SaveCloneableParameters()
        {
            var result = new List<ParameterData>();
            // Only cloneable parameters with a watch are taken, with their current displayed value
            // text, which may still be empty if not yet read.
            foreach (var cloneable in this.Workspace.Parameters.Where(item => item.Cloneable && item.Watch != null).ToArray())
            {
                result.Add(new ParameterData(cloneable.Name) { Value = cloneable.Value });
            }

            return result.ToArray();
        }

        /// <summary>Select any tag.</summary>
        private void SelectAllTags(bool value = true)
        {
            ProcessParametersOperation(() =>
            {
                // All tags get the same Enabled value; FilterVisibleParameters treats all-on and
                // all-off alike, so both choices show every candidate parameter.
                foreach (var tag in this.AvailableTags)
                {
                    tag.Enabled = value;
                }
            });
        }

        /// <summary>Set the configuration values to the target.</summary>
        private void SetConfigurationValues()
        {
            ProcessParametersOperation(() =>
            {
                foreach (var parameter in Workspace.Parameters)
                {
                    // Copies each non-empty configuration value into the live Value of every
                    // workspace parameter; parameters with an empty one keep their value.
                    if (!string.IsNullOrEmpty(parameter.ConfigurationValue))
                    {
                        parameter.Value = parameter.ConfigurationValue;
                    }
                }
            });
        }

        /// <summary>Take a target snapshot.</summary>
        private void Snapshot(Target target)
        {
            // Targets that are not a RuntimeTarget are ignored.
            if (!(target is RuntimeTarget runtimeTarget))
            {
                return;
            }

            LoadingOperation operation = new LoadingOperation(
                TargetingStrings.UploadingSnapshot,
                TargetingStrings.Snapshot,
                1000,
                -1)
            {
                Cancelable = true,
                ProgressFormat = "{0}/{1} KB"
            };

            LoadingService.ExecuteOperationAsync(operation, () =>
            {
                var uploadType = 0;

                // Upload
                string result = runtimeTarget.SnapshotUpload(uploadType, operation, out var snapFileContent);
                // A non-empty result string is the upload error; it is logged and shown, and no
                // file is written.
                if (!string.IsNullOrEmpty(result))
                {
                    DebugLogsUtils.WriteLine($"[{DateTime.UtcNow}] {TargetingStrings.Snapshot}:{string.Format(TargetingStrings.UploadingSnapshotError_0, result)}");
                    var settings = new DialogMessageSettings(string.Format(TargetingStrings.UploadingSnapshotError_0, result), TargetingStrings.Snapshot, DialogMessageType.error);
                    DialogService.ShowMessage(settings);
                    return;
                }

                var projectName = string.Empty;
                var projectVersion = string.Empty;

                // Project name and version for the file name come from the commissioning info
                // block when it can be read; otherwise they stay empty.
                var applicationInfoFilePath = runtimeTarget.GetOrUploadBlock(955, 1, ".stc", operation);
                if (!string.IsNullOrEmpty(applicationInfoFilePath))
                {
                    CommissioningInfo applicationInfo = CommissioningInfo.Load(applicationInfoFilePath);
                    projectName = applicationInfo.Info.Name;
                    projectVersion = applicationInfo.Info.Version;
                }

                var now = DateTime.Now.ToString("yyyyMMddHHmmss");
                // The file name is Snapshot, the project name, v. with the version, and a
                // yyyyMMddHHmmss timestamp, ending in .bin with outer spaces trimmed.
                var file = ($"Snapshot {projectName} v.{projectVersion} {now}.bin").Trim();
                var snapFilePath = PathUtils.Combine(CommissioningConstants.SnapshotsDir, file);
                File.WriteAllBytes(snapFilePath, snapFileContent);

                var settingsOk = new DialogMessageSettings(string.Format(TargetingStrings.UploadingSnapshotSuccess_0, snapFilePath), TargetingStrings.Snapshot, DialogMessageType.information);
                DialogService.ShowMessage(settingsOk);
            });
        }

        /// <summary>Toggle the given tag.</summary>
        private void ToggleTag(ParameterTag tag)
        {
            ProcessParametersOperation(() =>
            {
                // Flipping inside ProcessParametersOperation refreshes the visible list with the
                // new tag filter.
                tag.Enabled = !tag.Enabled;
            });
        }

        /// <summary>Activates or deactivates the configuration comparing mode</summary>
        protected virtual void ToggleCfgComparingMode()
        {
            // Compares against the parameters of the workspace itself.
            this.ToggleCfgComparingMode(this.Workspace);
        }

        /// <summary>Activates or deactivates the configuration comparing mode</summary>
        protected void ToggleCfgComparingMode(IParametersManager workspace)
        {
            // The flag flips first, so the branch below reads the new state; turning it off
            // empties ComparedItems inside a refresh.
            this.IsComparingMode = !this.IsComparingMode;
            if (!this.IsComparingMode)
            {
                this.ProcessParametersOperation(() =>
                {
                    this.ComparedItems.Clear();
                });
            }
            else
            {
                // Candidates are every other workspace configuration plus a live-values entry when
                // the target is online; with no candidate, or when the dialog is not confirmed,
                // the flag is flipped back.
                var cfgsNames = this.Workspace.Configurations.Except(new[] { ActiveConfiguration }).Select(c => c.Name).ToList();
                var liveValuesOption = $"<- {CommissioningStrings.LiveValues} ->";

                // Check if target is online
                if (this.IsOnLine)
                {
                    cfgsNames.Add(liveValuesOption);
                }

                if (cfgsNames.Count == 0)
                {
                    this.IsComparingMode = !this.IsComparingMode;
                    return;
                }

                var input = new InputComboViewModel() { Title = CommissioningStrings.ComparingMode, Message = string.Format(CommissioningStrings.ComparingModeSelectCfg, ActiveConfiguration.Name), Values = cfgsNames, SelectedValue = cfgsNames.FirstOrDefault() };
                if (input.AppearDialog() != DialogResult.ok)
                {
                    this.IsComparingMode = !this.IsComparingMode;
                    return;
                }

                // Compare configurations
                var operation = new LoadingOperation(ComponentsStrings.LoadingPleaseWait, CommissioningStrings.Comparison, 1000, -1);
                // The comparison runs synchronously under a loading indicator.
                this.LoadingService.ExecuteOperation(operation, () =>
                {
                    var comparer = new ConfigurationComparer();

                    Configuration cfgA = ActiveConfiguration;
                    Configuration cfgB;

                    // If the configuration name is the same of live values option, load device values
                    if (input.SelectedValue == liveValuesOption)
                    {
                        // The live side is a temporary configuration holding, for each parameter
                        // of the active configuration, the current value of the matching workspace
                        // parameter.
                        cfgB = new Configuration(new ConfigurationData() { Name = liveValuesOption, Type = GetDefaultConfigurationType() }, Workspace);

                        // Create copy of active configuration
                        foreach (var parameter in cfgA.Parameters)
                        {
                            var wsParameter = Workspace.GetParameter(parameter.Name);
                            var paramCopy = new ConfigurationParameter(wsParameter);
                            paramCopy.Value = wsParameter.Value;

                            cfgB.AddParameter(paramCopy);
                        }
                    }
                    else
                    {
                        cfgB = Workspace.Configurations.FirstOrDefault(c => c.Name == input.SelectedValue);
                    }

                    this.CompareCfgAName = cfgA.Name;
                    this.CompareCfgBName = cfgB.Name;

                    // Parameters with SyncWithDevice or CanHideUI are left out of the comparison,
                    // except for IsPriberoUser, where nothing is excluded.
                    ParameterAttributes[] attributes = { ParameterAttributes.SyncWithDevice, ParameterAttributes.CanHideUI };
                    if (this.IsPriberoUser)
                    {
                        attributes = new ParameterAttributes[0];
                    }
                    // Cloned configurations and those IsConfigurationReadOnly reports are compared
                    // as read-only, which CanEditParameter uses to block edits of ValueA.
                    var isCfgAReadOnly = cfgA.Type == ConfigurationType.Cloned || this.IsConfigurationReadOnly(cfgA);
                    var isCfgBReadOnly = cfgB.Type == ConfigurationType.Cloned || this.IsConfigurationReadOnly(cfgB);
                    // Rows are published only when Compare returns true; otherwise ComparedItems
                    // keeps its previous content.
                    if (comparer.Compare(cfgA, cfgB, isCfgAReadOnly, isCfgBReadOnly, workspace, attributes))
                    {
                        this.ProcessParametersOperation(() =>
                        {
                            BindingListUtils.Update(this.ComparedItems, comparer.ResultMasterA);
                        });
                    }
                });
            }
        }

        /// <summary>
        /// No configuration is read-only in the base.
        /// </summary>
        protected virtual bool IsConfigurationReadOnly(Configuration cfg) => false;

        /// <summary>Translate the given language to the given language.</summary>
        private void TranslateLanguage(Language language)
        {
            // The message text is kept so the time estimate can be appended to it on each update.
            string translatingMessage = CommissioningStrings.Translating + "...";

            // Prepare operation
            LoadingOperation operation = new LoadingOperation(translatingMessage, CommissioningStrings.Translating, 0, -1)
            {
                Cancelable = true,
                Indeterminate = false,
                ProgressFormat = "{0}/{1}"
            };

            // Runs as a cancelable operation with per-entry progress shown as done out of total.
            LoadingService.ExecuteOperationAsync(operation, () =>
            {
                // Get English
                Language english = Workspace.GetLanguage(string.Empty);
                // Source texts come from the language GetLanguage returns for an empty name;
                // without it the operation ends without translating anything.
                if (english == null)
                {
                    return;
                }

                // Create translator
                GoogleTranslator translator = new GoogleTranslator();

                // Convert all values
                var entries = english.Values.ToList();

                // Execute...
                Stopwatch stopWatch = Stopwatch.StartNew();
                // Cancellation is checked before each entry, so entries finished so far keep their
                // translations.
                for (int i = 0; i < entries.Count && !operation.IsCanceled; i++)
                {
                    // Estimate time!
                    operation.UpdateProgress(i, entries.Count);
                    // After 20 entries an estimate is shown: average time per entry times the
                    // entries left, rounded up to the next whole second, so 12,345 ms becomes
                    // 12,345 + 1,000 - 345 = 13,000 ms.
                    if (i > 20)
                    {
                        long totalTime = (long)(((double)stopWatch.ElapsedMilliseconds / i) * (entries.Count - i));

                        // Round up to the next second
                        totalTime = totalTime + 1000 - totalTime % 1000;
                        operation.Message = translatingMessage + " " + CommissioningStrings.EstimatedTime + " " + new Duration(totalTime).ToString();
                    }

                    // Translate value if it hasn't been translated yet
                    string entryText = language.GetValue(entries[i].Name);
                    // Entries that already have text in the target language are kept, so a rerun
                    // only fills gaps; source texts are translated from EN into the language's
                    // name.
                    if (string.IsNullOrEmpty(entryText))
                    {
                        entryText = translator.Translate(entries[i].Text, "EN", language.Name);
                        language.SetValue(entries[i].Name, entryText);
                    }
                }

                stopWatch.Stop();
            });
        }

        /// <summary>Update the boot and firmware on the cloned configuration with the info of the device.</summary>
        protected void UpdateClonedConfigurationBootAndFirmware(Configuration configuration)
        {
            // Copies the connected device's firmware and boot versions into the configuration
            // info; DeviceInfo is null while offline.
            configuration.Info.FirmwareVersion = this.DeviceInfo.FirmwareVersion;
            configuration.Info.BootloaderVersion = this.DeviceInfo.BootloaderVersion;
        }

        /// <summary>Replace the given cloned configuration with the current device values.</summary>
        private void UpdateClonedConfiguration(Configuration configuration)
        {
            // Null or non-cloned configurations are ignored.
            if (configuration == null || configuration.Type != ConfigurationType.Cloned)
            {
                return;
            }

            // Save cloneable parameters
            var cloneableParameters = SaveCloneableParameters();

            // Update configuration
            Configuration updatedConfiguration = new Configuration(new ConfigurationData(configuration.Name)
            {
                Type = configuration.Type,
                Parameters = cloneableParameters
            }, this.Workspace);

            // And firmware
            UpdateClonedConfigurationBootAndFirmware(updatedConfiguration);

            // Remove existing configuration and add new
            this.Workspace.RemoveConfiguration(configuration);
            // The old configuration is replaced by a new object with the same name and type, built
            // from current device values, which then becomes active.
            this.Workspace.AddConfiguration(updatedConfiguration);
            this.ActiveConfiguration = updatedConfiguration;
        }

        #endregion

        #endregion

        #region Good to have

        /// <summary>Copy values to active configuration (only values that are not empty). Usually name is copied when a columns header is clicked.</summary>
        protected virtual void CopyValuesToConfiguration()
        {
            // Copy
            this.CopyValuesToConfiguration(Workspace.Parameters);
        }

        /// <summary>Copy values to active configuration (only values that are not empty). Usually name is copied when a columns header is clicked.</summary>
        protected void CopyValuesToConfiguration(IEnumerable<Parameter> parameters)
        {
            // Copy
            this.CopyValuesToConfiguration(this.ActiveConfiguration, parameters);
        }

        /// <summary>
        /// Live values are copied only for writable PriberoStored parameters with a non-empty
        /// value, each through SetConfigurationValue, so limits linked to it are revalidated.
        /// </summary>
        protected void CopyValuesToConfiguration(Configuration configuration, IEnumerable<Parameter> parameters)
        {
            ProcessParametersOperation(() =>
            {
                foreach (var parameter in parameters)
                {
                    if (parameter.ReadOnly || !parameter.HasAttribute(ParameterAttributes.PriberoStored) || string.IsNullOrEmpty(parameter.Value))
                    {
                        continue;
                    }

                    parameter.ConfigurationValue = parameter.Value;
                    SetConfigurationValue(configuration, parameter);
                }
            });
        }

        /// <summary>Tries to convert a text value to the given datakind.</summary>
        private static bool TryConvertValue(string valueToConvert, DataKind dataKind, out ValueUnion value, out ValueUnion convertedValue)
        {
            // Check hex value
            if (valueToConvert.StartsWith("16#") && dataKind.MatchWith(DataKindInfo.Numeric))
            {
                // A 16# prefix on a numeric kind marks a base-16 literal, so 16#FF becomes 255 and
                // is then detected as a signed 64-bit value; if the hex digits do not parse, the
                // prefix is still removed.
                valueToConvert = valueToConvert.Substring("16#".Length);
                if (ulong.TryParse(valueToConvert, System.Globalization.NumberStyles.HexNumber, null, out ulong hex))
                {
                    valueToConvert = hex.ToString();
                }
            }

            // Durations are handled as floats from here on.
            if (dataKind.MatchWith(DataKindInfo.Duration))
            {
                // Assume it as NanoSeconds
                dataKind = DataKind.Float;
            }

            // Try to parse the value in its datakind...
            value = new ValueUnion();
            convertedValue = new ValueUnion();
            // Detection order is bool, signed 64-bit, unsigned 64-bit, then double, where double
            // parsing follows the current culture: 42 is signed, 18446744073709551615 only fits
            // unsigned, 2.5 is a double, and text matching none is parsed straight in the target
            // kind.
            var type = DataKind.Unknown;

            // First try to automatically detect data type
            if (bool.TryParse(valueToConvert, out var valueBool))
            {
                convertedValue = new ValueUnion(valueBool);
                type = DataKind.Bool;
            }
            else if (long.TryParse(valueToConvert, out var valueSigned64))
            {
                convertedValue = new ValueUnion(valueSigned64);
                type = DataKind.Signed64;
            }
            else if (ulong.TryParse(valueToConvert, out var valueUnsigned64))
            {
                convertedValue = new ValueUnion(valueUnsigned64);
                type = DataKind.Unsigned64;
            }
            else if (double.TryParse(valueToConvert, out var valueFloat))
            {
                convertedValue = new ValueUnion(valueFloat);
                type = DataKind.Float;
            }
            else
            {
                // Parse it directly in its datakind
                if (string.IsNullOrEmpty(DataTypeConverter.TryParseValue(valueToConvert, dataKind, out value)))
                    return true;
                // Conversion error
                return false;
            }

            // The detected value is converted to the target kind's family; kinds outside bool,
            // signed, unsigned and float are parsed from the text instead, and any exception
            // during conversion yields false.
            try
            {
                // Now convert it...
                if (dataKind.MatchWith(DataKindInfo.Bool))
                    value = new ValueUnion(convertedValue.ToValue<bool>(type));
                else if (dataKind.MatchWith(DataKindInfo.Signed))
                    value = new ValueUnion(convertedValue.ToValue<long>(type));
                else if (dataKind.MatchWith(DataKindInfo.Unsigned))
                    value = new ValueUnion(convertedValue.ToValue<ulong>(type));
                else if (dataKind.MatchWith(DataKindInfo.Float))
                {
                    value = new ValueUnion(convertedValue.ToValue<double>(type));
                    dataKind = DataKind.Float;
                }
                else
                    return string.IsNullOrEmpty(DataTypeConverter.TryParseValue(valueToConvert, dataKind, out value));
            }
            catch
            {
                // Error converting it!
                return false;
            }

            return true;
        }

        /// <summary>
        /// The description update is run on the UI thread; names not found in the workspace are
        /// ignored.
        /// </summary>
        private void OnLanguageValueChanged(object sender, LanguageValue e)
        {
            DispatcherService.ExecuteOnUiThread(() =>
            {
                var parameter = Workspace.GetParameter(e.Name);
                if (parameter != null)
                {
                    parameter.Description = e.Text;
                }
            });
        }

        /// <summary>
        /// A change in the current manager's parameters triggers a plain refresh with no action.
        /// </summary>
        private void OnParametersChanged(object sender, EventArgs e)
        {
            this.ProcessParametersOperation();
        }

        #endregion
    }
}
