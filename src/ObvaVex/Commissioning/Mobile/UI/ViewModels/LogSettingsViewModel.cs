/*
 * Shows the log-management settings as a list of row adapters, each built from registry values and
 * carrying a callback that runs when the row is tapped or its switch changes. Appear calls
 * RefreshSettings, which rebuilds the period tables, reads the stored settings, creates the rows
 * and wires their enable chain. Most callbacks write one registry key and then refresh the row's
 * Description, so the registry, not the row, holds the saved value. The static helpers read the
 * same keys for code elsewhere that has no instance of this view model.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ObvaVex.Commissioning.Mobile.Services.Contracts;
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using ObvaVex.Components.Services;
using ObvaVex.Components.ViewModels;
using ObvaVex.Utils;

using static ObvaVex.Commissioning.Mobile.Resources.ApplicaStrings;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    public class LogSettingsViewModel : BaseMobileNavigableViewModel
    {
        #region Properties

        #region Publics

        /// <summary>
        /// One settings row: either a tappable entry with Title, Description and Value, or a switch
        /// row when IsBoolean is set. IsEnabled starts true.
        /// </summary>
        public class LogAdapter : BaseViewModel
        {
            #region Publics

            public string Title { get; }

            public string Description
            {
                get => description;
                set => SetProperty(ref description, value);
            }

            public string Value
            {
                get => value;
                set => SetProperty(ref this.value, value);
            }

            public bool IsBoolean
            {
                get => isBoolean;
                set => SetProperty(ref isBoolean, value);
            }

            public bool IsEnabled
            {
                get => isEnabled;
                set => SetProperty(ref isEnabled, value);
            }

            public bool IsSwitchToggled
            {
                get => isSwitchToggled;
                set
                {
                    // SetProperty returns false when the value is unchanged, so setting the same
                    // state again runs neither the callback nor the event. When it does change,
                    // OnClick runs before LogAdapter_ToggleChanged.
                    if (SetProperty(ref isSwitchToggled, value))
                    {
                        OnClick?.Invoke(this);
                        LogAdapter_ToggleChanged?.Invoke(this, null);
                    }
                }
            }

            public Action<LogAdapter> OnClick { get; set; }

            public event EventHandler LogAdapter_ToggleChanged;

            #endregion

            #region Privates

            private string description;
            private string value;
            private bool isBoolean;
            private bool isEnabled = true;
            private bool isSwitchToggled;

            #endregion

            #region Constructors

            public LogAdapter(string title, string description, string value, Action<LogAdapter> onClick)
            {
                Title = title;
                Description = description;
                Value = value;
                OnClick = onClick;
            }

            /// <summary>
            /// Switch rows start with a null Value. The initial toggle is written to the field, not
            /// the property, so building a row never fires OnClick or the toggle event.
            /// </summary>
            public LogAdapter(string title, string description, bool isBoolean, bool isToggled, Action<LogAdapter> onClick) 
                : this(title, description, null, onClick)
            {
                IsBoolean = isBoolean;
                isSwitchToggled = isToggled;
            }

            /// <summary>
            /// The single text argument becomes both Description and Value.
            /// </summary>
            public LogAdapter(string title, string value, Action<LogAdapter> onClick = null)
                : this(title, value, value, onClick)
            { }

            #endregion

            /// <summary>
            /// Enables this row only while the given row's switch is on; this is the handler used
            /// to chain dependent rows.
            /// </summary>
            public void EnablerAdapterToggleChanged(LogAdapter targetAdapter)
            {
                IsEnabled = targetAdapter.IsSwitchToggled;
            }
        }

        public Dictionary<int, string> LogExportPeriods
        {
            get => logExportPeriods;
            private set => SetProperty(ref logExportPeriods, value);
        }

        public Dictionary<int, string> LogDownloadPeriods
        {
            get => logDownloadPeriods;
            private set => SetProperty(ref logDownloadPeriods, value);
        }

        /// <summary>
        /// Persists to "LogMgmtDownloadOnConnection" only when the value actually changes.
        /// </summary>
        public bool IsLogFeatureOnConnectionEnabled
        {
            get => isLogFeatureOnConnectionEnabled;
            set
            {
                if (SetProperty(ref isLogFeatureOnConnectionEnabled, value))
                {
                    RegistryService.TrySetValue("LogMgmtDownloadOnConnection", value);
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Resolved from the container on first use and cached in registryService.
        /// </summary>
        protected IRegistryService RegistryService => registryService ?? (registryService = IoC.Instance.Resolve<IRegistryService>());

        #endregion

        #region Privates

        private Dictionary<int, string> logExportPeriods;
        private Dictionary<int, string> logDownloadPeriods;
        private bool isLogFeatureOnConnectionEnabled;
        private IRegistryService registryService;

        private List<LogAdapter> logSettings;
        public List<LogAdapter> LogSettings
        {
            get => logSettings;
            set => SetProperty(ref logSettings, value);
        }

        #endregion

        #endregion

        #region Methods

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void Appear()
        {
            base.Appear();
            RefreshSettings();
        }

        /// <summary>
        /// Maps the stored export-period ID to a day count. A missing key reads as 3. ID 2 gives 7.
        /// IDs 3 and 4 give the real length of the last one or six months; for example, on 15 March
        /// in a non-leap year, one month back is 15 February, which gives 28. ID 1 and any other
        /// value give 1.
        /// </summary>
        public static int DayCountToExport()
        {
            IoC.Instance.Resolve<IRegistryService>().TryGetValue("LogMgmtExportPeriod", out int logPeriod, 3);
            switch (logPeriod)
            {
                case 2:
                    return 7;
                case 3:
                    return Convert.ToInt32((DateTime.UtcNow - DateTime.UtcNow.AddMonths(-1)).TotalDays);
                case 4:
                    return Convert.ToInt32((DateTime.UtcNow - DateTime.UtcNow.AddMonths(-6)).TotalDays);
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Returns the stored comma-separated mail list, or an empty string when none is stored.
        /// </summary>
        public static string GetDefaultMails()
        {
            IoC.Instance.Resolve<IRegistryService>().TryGetValue("LogExportDefaultMail", out string defaultMail, string.Empty);
            return defaultMail;
        }

        public static string GetAttachmentSubtitle()
        {
            IoC.Instance.Resolve<IRegistryService>().TryGetValue("LogExportDefaultAttachmentFileName", out string defaultFileName, string.Empty);
            return defaultFileName;
        }

        /// <summary>
        /// Finds the ID of the text the row shows so the dialog can preselect it. The dialog offers
        /// the period texts, and the chosen text is mapped back to its ID. The registry stores the
        /// ID, and the row shows the text. A cancelled or blank choice changes nothing.
        /// </summary>
        private void ExecuteSelectExportPeriod(LogAdapter logAdapter)
        {
            int periodID = LogExportPeriods.FirstOrDefault(kvp => kvp.Value == logAdapter.Description).Key;
            string newPeriodText = DialogService.SelectInput(new DialogInputSettings(logAdapter.Title, null, LogExportPeriods.Values.ToList(), false, LogExportPeriods[periodID])) ?.FirstOrDefault();

            if (!String.IsNullOrWhiteSpace(newPeriodText))
            {
                int newPeriodID = LogExportPeriods.FirstOrDefault(kvp => kvp.Value == newPeriodText).Key;
                RegistryService.TrySetValue("LogMgmtExportPeriod", newPeriodID);
                logAdapter.Description = newPeriodText;
            }
        }

        /// <summary>
        /// Same flow as the export-period selection, for the download period and its own registry
        /// key.
        /// </summary>
        private void ExecuteSelectDownloadPeriod(LogAdapter logAdapter)
        {
            int periodID = LogDownloadPeriods.FirstOrDefault(kvp => kvp.Value == logAdapter.Description).Key;
            string newPeriodText = DialogService.SelectInput(new DialogInputSettings(logAdapter.Title, null, LogDownloadPeriods.Values.ToList(), false, LogDownloadPeriods[periodID])) ?.FirstOrDefault();

            if (!string.IsNullOrWhiteSpace(newPeriodText))
            {
                int newPeriodID = LogDownloadPeriods.FirstOrDefault(kvp => kvp.Value == newPeriodText).Key;
                RegistryService.TrySetValue("LogMgmtDownloadPeriod", newPeriodID);
                logAdapter.Description = newPeriodText;
            }
        }

        /// <summary>
        /// A null answer means the dialog was cancelled, and nothing is stored.
        /// </summary>
        private void ExecuteRequestMail(LogAdapter logAdapter)
        {
            var answer = DialogService.RequestInput(
                            new DialogInputSettings(LogFeatureDefaultReceiverMailMessage, LogFeatureDefaultReceiverMail, DialogInputType.Text, "john.doe@email.com")
                            { DefaultValue = logAdapter.Value });

            if (answer == null)
                return;

            if ((answer = answer.Trim()) == string.Empty)
                answer = string.Empty;

            List<string> defaultMails = new List<string>();
            bool wrongMail = false;
            answer.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ForEach(mail => { if (IsEmailValid(mail)) { defaultMails.Add(mail); } else wrongMail = true; });

			// Writes what survived validation, even if that is nothing. Invalid entries are
			// dropped rather than kept for correction.
			RegistryService.TrySetValue("LogExportDefaultMail", string.Join(",", defaultMails));
            // The subtitle is read back from the registry, so it reflects what was stored, not
            // what was typed.
            logAdapter.Description = GetMailSubtitle();

            // The warning is shown with the async call, and it is not awaited, so this method
            // returns without waiting for it.
            if (wrongMail)
            { IoC.Instance.Resolve<IDialogService>().ShowMessageAsync(new DialogMessageSettings(LogFeatureMailNotValid, DialogMessageType.Warning, DialogButton.OK), 2000); }
        }

        private void ExecuteRequestDefaultFileName(LogAdapter logAdapter)
        {
            var answer = DialogService.RequestInput(
                            new DialogInputSettings(LogFeatureDefaultFileName, null, DialogInputType.Text, string.Empty));

            if (answer == null)
                return;

            // Input that is only whitespace is stored as an empty string. Any other input is
            // stored exactly as typed, untrimmed.
            if (answer.Trim() == string.Empty)
                answer = string.Empty;

            RegistryService.TrySetValue("LogExportDefaultAttachmentFileName", answer);
            string subtitle = GetAttachmentSubtitle();
            logAdapter.Description = !String.IsNullOrWhiteSpace(subtitle) ? subtitle : string.Empty;
        }

        private void ExecuteClearStoredLogs(LogAdapter logAdapter)
        {
            MobileWorkspace.ClearDataLogs();
        }

        /// <summary>
        /// Writes the key directly, not through IsLogFeatureOnConnectionEnabled, so that property
        /// keeps its old value until the next RefreshSettings.
        /// </summary>
        private void ExecuteToggleOnConnection(LogAdapter logAdapter)
        {
            if (logAdapter.IsBoolean)
            {
                RegistryService.TrySetValue("LogMgmtDownloadOnConnection", logAdapter.IsSwitchToggled);

                logAdapter.Description = GetDownloadOnConnectionSubtitle();
            }
        }

        /// <summary>
        /// After a Yes/No confirmation, deletes the whole data-presentation folder and its
        /// contents. The work runs inside TaskUtils.DoAction, labelled with this method's name.
        /// </summary>
        private void ExecuteRestoreFilterDefaults(LogAdapter logAdapter)
        {
            TaskUtils.DoAction(() =>
            {
                if (IoC.Instance.Resolve<IDialogService>().ShowMessage(new DialogMessageSettings(LogFeatureRestoreFiltersDefaultsDescription + " " + AreYouSure, LogFeatureRestoreFiltersDefaults, DialogMessageType.Warning, DialogButton.YesNo)) != DialogResult.Yes)
                    return;

                if (Directory.Exists(MobileWorkspace.PersonalPaths.DataPresentationFolder))
                    Directory.Delete(MobileWorkspace.PersonalPaths.DataPresentationFolder, true);
            }, nameof(ExecuteRestoreFilterDefaults));
        }

        private void ExecuteToggleAskSendLogsOnConnection(LogAdapter logAdapter)
        {
            if (logAdapter.IsBoolean)
                RegistryService.TrySetValue("LogMgmtAskSendLogsOnConnection", logAdapter.IsSwitchToggled);
        }

        private string GetDownloadOnConnectionSubtitle()
        {
            RegistryService.TryGetValue("LogMgmtDownloadOnConnection", out bool downloadOnConnection, false);
            if (!downloadOnConnection)
                return LogFeatureDownloadOnDemandSubtitle;
            else
                return LogFeatureDownloadOnConnectionSubtitle;
        }

        private string GetMailSubtitle()
        {
            var mails = GetDefaultMails().Split(',');
            var firstMail = mails[0];
            return !string.IsNullOrWhiteSpace(firstMail) ? $"{firstMail} {(mails.Length > 1 ? "..." : null)}" 
                : LogFeatureNoDefaultMailSet;
        }

        /// <summary>
        /// An address counts as valid when the MailAddress constructor accepts it; any exception
        /// means invalid.
        /// </summary>
        private bool IsEmailValid(string emailAddress)
        {
            try
            {
                var addr = new System.Net.Mail.MailAddress(emailAddress);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private void RefreshSettings()
        {
            // The IDs 1–4 are the values stored under the period keys. Stored IDs are used
            // directly as indexers below, so they must stay within this range.
            LogDownloadPeriods = new Dictionary<int, string>()
            {
                { 1, LogLengthDaily },
                { 2, LogLengthWeekly },
                { 3, LogLengthMontly },
                { 4, LogLengthSixMonths }
            };

            LogExportPeriods = new Dictionary<int, string>()
            {
                { 1, LogLengthDaily },
                { 2, LogLengthWeekly },
                { 3, LogLengthMontly },
                { 4, LogLengthSixMonths }
            };

            // Both periods default to 3 when the key is missing.
            RegistryService.TryGetValue("LogMgmtDownloadPeriod", out int logPeriod, 3);
            RegistryService.TryGetValue("LogMgmtExportPeriod", out int exportPeriod, 3);
            RegistryService.TryGetValue("LogMgmtDownloadOnConnection", out bool downloadOnConnection, false);
            RegistryService.TryGetValue("LogMgmtAskSendLogsOnConnection", out bool autoExport, false);

            IsLogFeatureOnConnectionEnabled = downloadOnConnection;

            LogAdapter downloadOnConnect = new LogAdapter(LogFeatureDownloadTitle, GetDownloadOnConnectionSubtitle(), true, IsLogFeatureOnConnectionEnabled, ExecuteToggleOnConnection);
            // The initial enable states mirror the parent switches: auto-export depends on
            // download-on-connection, and the export period depends on auto-export.
            LogAdapter autoLogExport = new LogAdapter(LogFeatureSendLogsOnConnectionTitle, LogFeatureSendLogsOnConnectionDescription, true, autoExport, ExecuteToggleAskSendLogsOnConnection)
            { IsEnabled = downloadOnConnect.IsSwitchToggled };
            LogAdapter autoLogSelPeriod = new LogAdapter(LogFeatureAutomaticExportPeriod, LogExportPeriods[exportPeriod], ExecuteSelectExportPeriod) 
            { IsEnabled = autoLogExport.IsSwitchToggled };
            LogAdapter selectDownloadPeriod = new LogAdapter(LogFeatureDownloadPeriod, LogDownloadPeriods[logPeriod], ExecuteSelectDownloadPeriod);
            LogAdapter defaultMailSend = new LogAdapter(LogFeatureDefaultReceiverMail, GetMailSubtitle(), GetDefaultMails(), ExecuteRequestMail);
            LogAdapter defaultFile = new LogAdapter(LogFeatureDefaultFileName, GetAttachmentSubtitle(), ExecuteRequestDefaultFileName);
            LogAdapter restoreFilters = new LogAdapter(LogFeatureRestoreFiltersDefaults, string.Empty, ExecuteRestoreFilterDefaults);
            LogAdapter clearStoredLogs = new LogAdapter(LogFeatureClearStoredLogs, LogFeatureClearStoredLogsSubtitle, ExecuteClearStoredLogs);

            // Handlers are attached after the rows are built, so the initial toggles do not fire
            // them. Later switch changes keep each dependent row's IsEnabled in step.
            downloadOnConnect.LogAdapter_ToggleChanged += (sender, e) => autoLogExport.EnablerAdapterToggleChanged(sender as LogAdapter);
            autoLogExport.LogAdapter_ToggleChanged += (sender, e) => autoLogSelPeriod.EnablerAdapterToggleChanged(sender as LogAdapter);

            // The order of this list is the order the rows are displayed in.
            LogSettings = new List<LogAdapter>()
            {
                downloadOnConnect,
                selectDownloadPeriod,
                clearStoredLogs,
                autoLogExport,
                autoLogSelPeriod,
                defaultFile,
                defaultMailSend              
            };
        }

        #endregion
    }
}
