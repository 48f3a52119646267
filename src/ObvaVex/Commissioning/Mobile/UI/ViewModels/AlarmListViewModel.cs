/*
 * Backs the alarm screen with two views, live alarms and alarm history, both built from workspace
 * parameters that carry alarm or history attributes. The constructor subscribes to value changes
 * on those parameters. Each change restarts a 500 ms quiet window, after which one background task
 * reloads the matching list from MobileWorkspace. The tab commands switch views, which updates the
 * selection flags, page title, empty-list texts and the TabChanged index, and loads each list the
 * first time its view is shown. The clear/reset and send-report commands act on the selected view,
 * and OnDispose removes the value-change handlers.
 */
namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    using System;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using System.Collections.Generic;
    using System.Linq;

    using ObvaVex.Utils;
    using ObvaVex.Targeting;
    using ObvaVex.Components.Commands;

    using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
    using ObvaVex.Commissioning.Mobile.ViewModels.DataModel;
    using ObvaVex.Commissioning.Mobile.Utils;
    using ObvaVex.Commissioning.BusinessModels;
    using Commissioning.Utils;
    using ObvaVex.Commissioning.Mobile.Services.Contracts;


    public class AlarmListViewModel : BaseMobileNavigableViewModel
    {
        #region Private

        // Show tab
        private bool showTab = false;

        // Any alarm active
        private bool anyAlarmActive = false;

        // Visibility text 
        private bool noAlarmActiveTextVisibility = false;
        private bool noAlarmHistoryTextVisibility = false;
        /// <summary>
        /// Fixed once in the constructor, from whether the active profile has a parameter with the
        /// AlarmReset or LogReset attribute.
        /// </summary>
        private bool enableAlarmReset = false;
        private bool enableLogReset = false;
        /// <summary>
        /// ShowActivePage and ShowHistoryPage always set these two as an opposite pair, and
        /// ExecuteClearReset and ExecuteSendReport branch on the first.
        /// </summary>
        private bool isActiveSelected = false;
        private bool isHistorySelected = false;

        // Clear reset toolbar text
        private string clearResetToolbarItemText;

        // Selected alarm
        private AlarmInfoModel selectedAlarm = null;

        // Lists alarm
        private List<AlarmInfoModel> activeAlarmItemList;
        /// <summary>
        /// Reloads replace these lists as a whole through the property setters, which keeps the
        /// empty-list texts in step.
        /// </summary>
        private List<AlarmInfoModel> historyAlarmItemList;

        // Commands
        private ICommand cmdActivePage;
        /// <summary>
        /// Each command field is filled on the first read of its property and reused afterwards.
        /// </summary>
        private ICommand cmdHistoryPage;

        private ICommand sendReportCommand;
        private ICommand clearResetCommand;
        private ICommand refreshCommand;
        private ICommand clearLogsCommand;
        private ICommand resetAlarmsCommand;

        // Page initialized flags
        private bool activeInit = false;
        /// <summary>
        /// Each flag is set the first time its view is shown, so that view's initial load through
        /// LoadingService runs once.
        /// </summary>
        private bool historyInit = false;

        #endregion // Private


        #region Public

        // Show tab
        public bool ShowTab
        {
            get { return showTab; }
            private set { SetProperty(ref showTab, value); }
        }

        // Any alarm active
        public bool AnyAlarmActive
        {
            // Recomputed only by LoadAlarmsDataActive: true when the reloaded live list has at
            // least one item.
            get { return anyAlarmActive; }
            private set { SetProperty(ref anyAlarmActive, value); }
        }

        // Visibility text 
        public bool NoAlarmActiveTextVisibility
        {
            // Besides direct assignment, both list setters and both page switches recompute this
            // value.
            get { return noAlarmActiveTextVisibility; }
            set { SetProperty(ref noAlarmActiveTextVisibility, value); }
        }

        public bool NoAlarmHistoryTextVisibility
        {
            get { return noAlarmHistoryTextVisibility; }
            set { SetProperty(ref noAlarmHistoryTextVisibility, value); }
        }

        public bool EnableAlarmReset
        {
            get { return enableAlarmReset; }
            private set { SetProperty(ref enableAlarmReset, value); }
        }

        public bool EnableLogReset
        {
            get { return enableLogReset; }
            private set { SetProperty(ref enableLogReset, value); }
        }

        public bool IsActiveSelected
        {
            get { return isActiveSelected; }
            // The getter of ClearResetToolbarItemText builds its text from IsActiveSelected each
            // time, so this assignment mainly lets SetProperty notify the toolbar item.
            private set
            {
                // Set property
                SetProperty(ref isActiveSelected, value);

                // Update toolbar item text
                ClearResetToolbarItemText = (isActiveSelected ? "LIVE" : "HISTORY");
            }
        }

        public bool IsHistorySelected
        {
            get { return isHistorySelected; }
            private set { SetProperty(ref isHistorySelected, value); }
        }

        public string ClearResetToolbarItemText
        {
            // While the live view is selected this returns the reset-alarms text, otherwise the
            // clear-logs text, with an empty string when the resource is null.
            get
            {
                // Return text for clear/reset toolbar item
                return IsActiveSelected ? Mobile.Resources.ApplicaStrings.ResetAlarms ?? "" : Mobile.Resources.ApplicaStrings.ClearLogs ?? "";
            }
            private set { SetProperty(ref clearResetToolbarItemText, value); }
        }

        public AlarmInfoModel SelectedAlarm
        {
            get { return selectedAlarm; }
            // When SetProperty reports a change to a non-null alarm, the alarm opens in a popup.
            // The field is then cleared directly, so the next selection, even of the same alarm,
            // is compared against null.
            set
            {
                // Set property
                if (SetProperty(ref selectedAlarm, value))
                {
                    // Show alarm
                    if (selectedAlarm != null)
                        IoC.Instance.Resolve<IPopupService>().ShowAlarm(selectedAlarm);

                    // Deselect
                    selectedAlarm = null;
                }
            }
        }

        public List<AlarmInfoModel> ActiveAlarmItemList
        {
            // Lazily creates an empty list, so the Count checks in the visibility logic never see
            // null.
            get { return activeAlarmItemList ?? (activeAlarmItemList = new List<AlarmInfoModel>()); }
            // Both empty-list flags are recomputed, and each is true only when its view is
            // selected and its list is empty. For example, with history selected and an empty
            // history list, the history flag becomes true and the active flag false.
            set
            {
                // Set property
                SetProperty(ref activeAlarmItemList, value);

                // Update visibility status
                NoAlarmActiveTextVisibility = IsActiveSelected && (ActiveAlarmItemList.Count == 0);
                NoAlarmHistoryTextVisibility = IsHistorySelected && (HistoryAlarmItemList.Count == 0);
            }
        }

        public List<AlarmInfoModel> HistoryAlarmItemList
        {
            get { return historyAlarmItemList ?? (historyAlarmItemList = new List<AlarmInfoModel>()); }
            // Same recomputation as the ActiveAlarmItemList setter, so whichever list reloads, the
            // flags match the current view.
            set
            {
                // Set property
                SetProperty(ref historyAlarmItemList, value);

                // Update visibility status 
                NoAlarmActiveTextVisibility = IsActiveSelected && (ActiveAlarmItemList.Count == 0);
                NoAlarmHistoryTextVisibility = IsHistorySelected && (HistoryAlarmItemList.Count == 0);
            }
        }


        // Commands
        public ICommand CmdActivePage => (cmdActivePage = cmdActivePage ?? new DelegateCommand(ShowActivePage));
        public ICommand CmdHistoryPage => (cmdHistoryPage = cmdHistoryPage ?? new DelegateCommand(ShowHistoryPage));

        /// <summary>
        /// SendReport and ClearReset act on the selected view, while ClearLogs and ResetAlarms act
        /// regardless of it.
        /// </summary>
        public ICommand SendReportCommand => (sendReportCommand = sendReportCommand ?? new DelegateCommand(ExecuteSendReport));
        public ICommand ClearResetCommand => (clearResetCommand = clearResetCommand ?? new DelegateCommand(ExecuteClearReset));
        /// <summary>
        /// RefreshCommand reloads only the history list, behind the loading overlay.
        /// </summary>
        public ICommand RefreshCommand => (refreshCommand = refreshCommand ?? new DelegateCommand(ExecuteRefresh));
        public ICommand ClearLogsCommand => (clearLogsCommand = clearLogsCommand ?? new DelegateCommand(ExecuteClearLogs));
        public ICommand ResetAlarmsCommand => (resetAlarmsCommand = resetAlarmsCommand ?? new DelegateCommand(ExecuteResetAlarms));
        

        // Event tab changed
        public class TabChangedEventArgs : EventArgs
        {
            /// <summary>
            /// Holds 0 when the live view is selected and 1 for history, as raised by
            /// ShowActivePage and ShowHistoryPage.
            /// </summary>
            public int TabIndex { get; private set; }
            public TabChangedEventArgs(int tabIndex)
            {
                // Store
                TabIndex = tabIndex;
            }
        }

        /// <summary>
        /// Declared as a plain EventHandler, so subscribers receive EventArgs and must cast it to
        /// TabChangedEventArgs to read the index.
        /// </summary>
        public event EventHandler TabChanged;

        #endregion // Public


        #region Constructor

        /// <summary>
        /// ActiveProfile and its Parameters must be available, since they are read without null
        /// checks. When Workspace.Parameters is null, no handlers are attached, the tab stays
        /// hidden and the history view opens.
        /// </summary>
        public AlarmListViewModel()
        {
            #region Initialize event handling

            #region Alarms

            // Get the alarms active
            var alarmsActive = MobileWorkspace.Workspace.Parameters?
                .Where(p => p.HasAttribute(ParameterAttributes.Alarm) && (p.Watch != null));

            // Register to updates
            alarmsActive?.ForEach(p => p.PropertyChanged += AlarmActive_PropertyChanged);


            // Get the alarms history
            var alarmsHistory = MobileWorkspace.Workspace.Parameters?
                .Where(p => (p.HasAttribute(ParameterAttributes.AlarmHistory)
                             || p.HasAttribute(ParameterAttributes.ErrorHistory)
                             || p.HasAttribute(ParameterAttributes.WarningHistory))
                             && (p.Watch != null));

            // Register to updates
            alarmsHistory?.ForEach(p => p.PropertyChanged += AlarmHistory_PropertyChanged);

            #endregion


            // Configuration
            // 
            var reset = MobileWorkspace.ActiveProfile.Parameters.FirstOrDefault(p => p.HasAttribute(ParameterAttributes.AlarmReset));
            EnableAlarmReset = (reset != null);

            var logReset = MobileWorkspace.ActiveProfile.Parameters.FirstOrDefault(p => p.HasAttribute(ParameterAttributes.LogReset));
            EnableLogReset = (logReset != null);

            #endregion // Initialize event handling


            // Set visibility for Alarms tab
            //
            bool alarmsPresent = 
                (((MobileWorkspace.LegacyAlarmsName?.Count ?? 0) > 0)
                || (alarmsHistory?.Count() > 0))
                && (alarmsActive?.Count() > 0);
            ShowTab = alarmsPresent;


            // Check if any active alarm
            //            
            bool anyActiveAlarm = alarmsActive?.Count() > 0;
            // This counts watched alarm parameters, not alarms currently raised. If there is at
            // least one, the live view opens first, otherwise history.
            if (anyActiveAlarm)
                // Set active alarm page
                ShowActivePage();
            else
                // Set history alarm page
                ShowHistoryPage();
        }

        #endregion // Constructor


        #region Overridden methods

        /// <summary>
        /// Handlers are removed from parameters matched by attribute alone, and the base disposal
        /// runs last.
        /// </summary>
        protected override void OnDispose()
        {
            #region Alarms

            // Get the alarms active
            var alarmsActive = MobileWorkspace.Workspace.Parameters?
                .Where(p => p.HasAttribute(ParameterAttributes.Alarm));

            // Unregister to updates
            alarmsActive?.ForEach(p => p.PropertyChanged -= AlarmActive_PropertyChanged);


            // Get the alarms history
            var alarmsHistory = MobileWorkspace.Workspace.Parameters?
                .Where(p => p.HasAttribute(ParameterAttributes.AlarmHistory)
                            || p.HasAttribute(ParameterAttributes.ErrorHistory)
                            || p.HasAttribute(ParameterAttributes.WarningHistory));

            // Unregister to updates
            alarmsHistory?.ForEach(p => p.PropertyChanged -= AlarmHistory_PropertyChanged);

            #endregion


            base.OnDispose();
        }

        #endregion


        #region Alarms

        /// <summary>
        /// Time of the latest live alarm value change, read by the debounce loop.
        /// </summary>
        private DateTime LastAlarmActiveChanged { get; set; }

        /// <summary>
        /// Non-null while a live reload task is pending; new changes then only move the timestamp.
        /// </summary>
        private Task UpdatingAlarmActive { get; set; } = null;

        /// <summary>
        /// Example: changes at 0, 200 and 400 ms start one task at 0 ms. It polls every 100 ms
        /// until 500 ms have passed since the last change, about 900 ms, then reloads once.
        /// </summary>
        private void OnAlarmActiveChanged()
        {
            // Mark 
            LastAlarmActiveChanged = DateTime.Now;

            // Check
            if (UpdatingAlarmActive != null)
                return;

            // Task to reload add view data
            UpdatingAlarmActive = TaskUtils.DoAction<Task>(async () =>
             {
                 // Wait enough time since last data
                 while (LastAlarmActiveChanged.AddMilliseconds(500) > DateTime.Now)
                     await Task.Delay(100);

                // The finally clears the task even if the load throws, so later changes can start
                // a new reload.
                try
                {
                    // Reload
                    LoadAlarmsDataActive();
                }
                finally
                {
                    // Clear task
                    UpdatingAlarmActive = null;
                }
             }, nameof(OnAlarmActiveChanged));
        }

        /// <summary>
        /// Assigning through the setter also refreshes the empty-list text. AnyAlarmActive then
        /// follows the item count, for example true for 3 items and false for 0.
        /// </summary>
        private void LoadAlarmsDataActive()
        {
            // Reload alarms data
            ActiveAlarmItemList = MobileWorkspace.LoadAlarmsDataActive();
            AnyAlarmActive = (ActiveAlarmItemList?.Count > 0);
        }


        private DateTime LastAlarmHistoryChanged { get; set; }

        private Task UpdatingAlarmHistory { get; set; } = null;

        /// <summary>
        /// Same 500 ms debounce as OnAlarmActiveChanged, but with its own timestamp and task, so
        /// live and history reloads run independently.
        /// </summary>
        private void OnAlarmHistoryChanged()
        {
            // Mark 
            LastAlarmHistoryChanged = DateTime.Now;

            // Check
            if (UpdatingAlarmHistory != null)
                return;

            // Task to reload add view data
            UpdatingAlarmHistory = TaskUtils.DoAction<Task>(async () =>
            {
                // Wait enough time since last data
                while (LastAlarmHistoryChanged.AddMilliseconds(500) > DateTime.Now)
                    await Task.Delay(100);

                // Clearing the task in finally lets a later change start a fresh reload even after
                // a failure.
                try
                {
                    // Reload
                    LoadAlarmsDataHistory();
                }
                finally
                {
                    // Clear task
                    UpdatingAlarmHistory = null;
                }
            }, nameof(OnAlarmHistoryChanged));
        }

        /// <summary>
        /// Assigning through the setter also refreshes the empty-history text.
        /// </summary>
        private void LoadAlarmsDataHistory()
        {
            // Reload alarms data
            HistoryAlarmItemList = MobileWorkspace.LoadAlarmsDataHistory();
        }


        /// <summary>
        /// Every call sets the title, selection and empty texts and raises TabChanged with 0. Only
        /// the first call also loads the live list behind the loading overlay. During construction
        /// TabChanged has no subscribers yet.
        /// </summary>
        private void ShowActivePage()
        {
            // Set title page 
            PageTitle = Mobile.Resources.ApplicaStrings.ActiveAlarms;

            // Update
            IsActiveSelected = true;
            IsHistorySelected = false;


            // Update no alarm visibility
            NoAlarmActiveTextVisibility = (ActiveAlarmItemList.Count == 0);
            NoAlarmHistoryTextVisibility = false;


            // Tab 
            TabChanged?.Invoke(this, new TabChangedEventArgs((IsActiveSelected ? 0 : 1)));

            // Check if page is activated
            if (activeInit)
                return;
            // The flag is set before the load starts, so a repeated call never queues a second
            // initial load.
            activeInit = true;


            // Load alarm data
            //
            LoadingService.ExecuteOperationAsync(new Components.Services.LoadingOperation(Mobile.Resources.ApplicaStrings.PleaseWait,
                                                                                          Mobile.Resources.ApplicaStrings.Loading), LoadAlarmsDataActive);
        }

        /// <summary>
        /// Mirror of ShowActivePage for the history view, raising TabChanged with 1 and loading
        /// history only on the first call.
        /// </summary>
        private void ShowHistoryPage()
        {
            // Set title page 
            PageTitle = Mobile.Resources.ApplicaStrings.AlarmHistory;

            // Update
            IsActiveSelected = false;
            IsHistorySelected = true;


            // Update no alarm visibility
            NoAlarmActiveTextVisibility = false;
            NoAlarmHistoryTextVisibility = (HistoryAlarmItemList.Count == 0);


            // Tab 
            TabChanged?.Invoke(this, new TabChangedEventArgs((IsActiveSelected ? 0 : 1)));

            // Check if page is activated
            if (historyInit)
                return;
            historyInit = true;


            // Load alarm data
            //
            LoadingService.ExecuteOperationAsync(new Components.Services.LoadingOperation(Mobile.Resources.ApplicaStrings.PleaseWait,
                                                                                          Mobile.Resources.ApplicaStrings.Loading), LoadAlarmsDataHistory);
        }


        /// <summary>
        /// Reads the backing field, so the choice follows the last ShowActivePage or
        /// ShowHistoryPage call.
        /// </summary>
        private void ExecuteClearReset()
        {
            // Check state
            if (isActiveSelected)
                ExecuteResetAlarms();
            else
                ExecuteClearLogs();
        }


        /// <summary>
        /// Both actions are passed to TaskUtils.DoAction tagged with the calling method's name, and
        /// this method reloads no list itself.
        /// </summary>
        private void ExecuteResetAlarms()
        {
            // Reset alarm
            TaskUtils.DoAction(() => MobileWorkspace.ResetAlarms(), nameof(ExecuteResetAlarms));
        }

        private void ExecuteClearLogs()
        {
            // Clear log
            TaskUtils.DoAction(() => MobileWorkspace.WipeHistory(), nameof(ExecuteClearLogs));
        }


        /// <summary>
        /// The report covers whichever list is currently shown.
        /// </summary>
        private void ExecuteSendReport()
        {
            // Check selected alarm list
            if (IsActiveSelected)
                ExecuteSendReportActive();
            else
                ExecuteSendReportHistory();
        }

        private void ExecuteRefresh()
        {
            // Reload alarms history
            LoadingService.ExecuteOperationAsync(new Components.Services.LoadingOperation(Mobile.Resources.ApplicaStrings.PleaseWait,
                                                                                          Mobile.Resources.ApplicaStrings.Loading), LoadAlarmsDataHistory);
        }

        /// <summary>
        /// The file name joins the device name (no_name when the BLE name is empty), machine code,
        /// version, "_active_alarms_log_" and the timestamp with invalid characters removed, for
        /// example no_name_&lt;code&gt;_&lt;version&gt;_active_alarms_log_&lt;stamp&gt;.csv.
        /// </summary>
        private void ExecuteSendReportActive()
        {
            // Any exception here is swallowed, and then no mail draft is shown.
            try
            {
                // Get the connected ble device name
                string deviceName = string.IsNullOrEmpty(MobileWorkspace.BleDeviceName) ? "no_name" : MobileWorkspace.BleDeviceName;

                // Get the app name
                string appName = MobileWorkspace.TargetOemInfo.OV_MachineCode;

                // Get the app version
                string appVers = MobileWorkspace.Workspace.Info.Version;

                // Info                
                string logFilename = deviceName + "_" + appName + "_" + appVers + "_active" +
                                     "_alarms_log_" + ApplicationUtils.RemoveInvalidCharacters(DateTime.Now.ToString(DateUtils.DateTimeFormat))
                                     + ".csv";

                // Create log csv
                string fileCsvPath = MobileWorkspace.CreateAlarmsCSV (ActiveAlarmItemList, logFilename, false);
                // A null path from CreateAlarmsCSV skips the mail draft.
                string subject = "Active alarms for device: " + deviceName + " [" + appName + " v" + appVers + "]";

                // Send log csv
                if (fileCsvPath != null)
                    SendAlarmsLogEmail(
                        appName,
                        appVers,
                        fileCsvPath,
                        subject
                    );
            }
            catch (Exception)
            {
                // Ignore
            }
        }

        /// <summary>
        /// Same flow as the live report, but with the history list, "_history" in the file name and
        /// true as the CSV flag.
        /// </summary>
        private void ExecuteSendReportHistory()
        {
            try
            {
                // Get the connected ble device name
                string deviceName = string.IsNullOrEmpty(MobileWorkspace.BleDeviceName) ? "no_name" : MobileWorkspace.BleDeviceName;

                // Get the app name
                string appName = MobileWorkspace.TargetOemInfo.OV_MachineCode;

                // Get the app version
                string appVers = MobileWorkspace.Workspace.Info.Version;

                // Info
                string logFilename = deviceName + "_" + appName + "_" + appVers + "_history" +
                                     "_alarms_log_" + ApplicationUtils.RemoveInvalidCharacters(DateTime.Now.ToString(DateUtils.DateTimeFormat))
                                     + ".csv";

                // Create log csv
                string fileCsvPath = MobileWorkspace.CreateAlarmsCSV (HistoryAlarmItemList, logFilename, true);
                // The subject names the device, machine code and version, so the draft never falls
                // back to the default subject.
                string subject = "Alarm history for device: " + deviceName + " [" + appName + " v" + appVers + "]";

                // Send log csv
                if (fileCsvPath != null)
                    SendAlarmsLogEmail(
                        appName,
                        appVers,
                        fileCsvPath,
                        subject
                    );
            }
            catch (Exception)
            {
                // Ignore
            }
        }

        /// <summary>
        /// An empty path returns early. Otherwise a draft opens with the CSV as its only
        /// attachment, an empty body and three empty address arrays. The subject falls back to
        /// "Alarm log for: &lt;app&gt; v&lt;version&gt;" when none is given.
        /// </summary>
        private void SendAlarmsLogEmail(string appName, string appVers, string logCsvFilePath, string subject = "")
        {
            // Check
            if (string.IsNullOrEmpty(logCsvFilePath))
                return;

            // Attachments
            var attachments = new string[1] { logCsvFilePath };

            // Show draft
            IoC.Instance.Resolve<IMailSender>().ShowDraft(
                !string.IsNullOrEmpty(subject)
                    ? subject
                    : "Alarm log for: " + appName + " v" + appVers,
                string.Empty, false,
                new string[0], new string[0], new string[0],
                attachments
            );
        }

        #endregion


        #region Events

        /// <summary>
        /// Only changes to Value trigger a reload; other property notifications are ignored.
        /// </summary>
        private void AlarmActive_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Modified value
            if (e.PropertyName == nameof(Parameter.Value))
                OnAlarmActiveChanged();
        }

        /// <summary>
        /// As above, only Value changes trigger the debounced history reload.
        /// </summary>
        private void AlarmHistory_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Modified value
            if (e.PropertyName == nameof(Parameter.Value))
                OnAlarmHistoryChanged();
        }


        #endregion // Events
    }
}
