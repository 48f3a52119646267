using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.Services;
using ObvaVex.Commissioning.Mobile.Services.Contracts;
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using ObvaVex.Commissioning.Mobile.ViewModels.DataModel;
using ObvaVex.Components.Commands;
using ObvaVex.Components.Services;
using ObvaVex.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Input;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    /// <summary>
    /// Data page: downloads the device logs, shows them by preset (data.ini sections of the package, overridden by
    /// the user's ones) and exports them.
    /// </summary>
    public class LogManagementViewModel : BaseMobileNavigableViewModel
    {
        private List<IniDataFilter> filters;
        private IniDataFilter selectedFilter;
        private List<LogItem> logs = new List<LogItem>();
        private List<TimestampGroupViewModel> events;
        private List<SerieViewModel> series;
        private ICommand download;
        private ICommand export;
        private ICommand edit;

        /// <summary>
        /// Gets or sets the keys of the presets to show; null shows all.
        /// </summary>
        public string[] PresetFilter { get; set; }

        /// <summary>
        /// Gets the presets shown.
        /// </summary>
        public List<IniDataFilter> Filters
        {
            get => filters;
            private set => SetProperty(ref filters, value);
        }

        /// <summary>
        /// Gets or sets the preset whose logs are shown.
        /// </summary>
        public IniDataFilter SelectedFilter
        {
            get => selectedFilter;
            set
            {
                if (SetProperty(ref selectedFilter, value))
                    UpdateData();
            }
        }

        /// <summary>
        /// Gets the logs of the selected event preset, grouped by timestamp.
        /// </summary>
        public List<TimestampGroupViewModel> Events
        {
            get => events;
            private set => SetProperty(ref events, value);
        }

        /// <summary>
        /// Gets one serie per variable of the selected graph preset.
        /// </summary>
        public List<SerieViewModel> Series
        {
            get => series;
            private set => SetProperty(ref series, value);
        }

        public ICommand Download => download ?? (download = new DelegateCommand(() => TaskUtils.DoAction(ExecuteDownload, nameof(Download))));

        public ICommand Export => export ?? (export = new DelegateCommand(() => TaskUtils.DoAction(ExecuteExport, nameof(Export))));

        public ICommand Edit => edit ?? (edit = new DelegateCommand(ExecuteEdit));

        public LogManagementViewModel()
        {
            PageTitle = ApplicaStrings.LogFeatureUnitData;
        }

        public override void Initialize()
        {
            base.Initialize();
            TaskUtils.DoAction(Reload, nameof(Reload));
        }

        /// <summary>
        /// Reads the presets of a data presentation folder: one per data.ini section, named in descr.ini.
        /// </summary>
        public IEnumerable<IniDataFilter> LoadFiltersFromPath(string folder)
        {
            string dataPath = PathUtils.Combine(folder, Constants.DATA_INI_FILE_NAME);
            if (!File.Exists(dataPath))
                return Enumerable.Empty<IniDataFilter>();

            var data = new INIFile(dataPath) { Encoding = Encoding.UTF8 };
            string descrPath = PathUtils.Combine(folder, Constants.DESCR_INI_FILE_NAME);
            var descr = File.Exists(descrPath) ? new INIFile(descrPath) { Encoding = Encoding.UTF8 } : null;

            return data.Sections.Select(section =>
            {
                var keys = data[section].ToList();
                string Get(string key) => keys.FirstOrDefault(k => k.Item1.Equals(key, StringComparison.OrdinalIgnoreCase))?.Item2;

                return new IniDataFilter
                {
                    FilterKey = section,
                    FilterName = (descr?.Sections.Contains(section) == true ? descr[section].FirstOrDefault(k => k.Item1 == section)?.Item2 : null) ?? section,
                    IsCustom = bool.TryParse(Get("isCustom"), out bool isCustom) && isCustom,
                    IsHidden = bool.TryParse(Get("isHidden"), out bool isHidden) && isHidden,
                    VisualizationType = Enum.TryParse(Get("type"), true, out VisualizationType type) ? type : VisualizationType.GRAPH,
                    DataAssociation = Enumerable.Range(0, int.MaxValue)
                        .TakeWhile(i => Get(i + ".log") != null)
                        .Select(i => new IniDataAssociation
                        {
                            LogName = Get(i + ".log"),
                            Vars = (Get(i + ".vars") ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                                .Select((name, n) => (name: name.Trim(), n)).ToDictionary(v => v.n.ToString(), v => v.name)
                        })
                        .ToList()
                };
            }).ToList();
        }

        private void Reload()
        {
            var personal = LoadFiltersFromPath(MobileWorkspace.PersonalPaths.DataPresentationFolder).ToList();
            var filters = LoadFiltersFromPath(MobileWorkspace.Paths.DataPresentationFolder)
                .Where(filter => personal.All(p => p.FilterKey != filter.FilterKey))
                .Concat(personal)
                .Where(filter => !filter.IsHidden && (PresetFilter == null || PresetFilter.Contains(filter.FilterKey)))
                .ToList();
            var stored = MobileWorkspace.RetrieveStoredLogsForDeviceAsync(MobileWorkspace.DeviceInfo?.SerialNumber).Result ?? new List<LogItem>();

            // On the UI thread, the logs first: the picker sets its selection back as soon as its presets change
            DispatcherService.ExecuteOnUiThread(() =>
            {
                string key = SelectedFilter?.FilterKey;
                logs = stored;
                Filters = filters;
                SelectedFilter = filters.FirstOrDefault(filter => filter.FilterKey == key) ?? filters.FirstOrDefault();
                UpdateData();
            });
        }

        /// <summary>
        /// The logs of the selected preset: those of its logs and variables; all of them when the product has no preset,
        /// as the export on connection takes all without its preset.
        /// </summary>
        private List<LogItem> SelectedLogs()
        {
            if (SelectedFilter == null)
                return logs;

            return logs.Where(log => SelectedFilter.DataAssociation.Any(assoc => assoc.LogName == log.LogName && assoc.Vars.ContainsValue(log.VarName))).ToList();
        }

        private void UpdateData()
        {
            var selected = SelectedLogs();
            Events = selected.GroupBy(log => log.Date).OrderByDescending(group => group.Key)
                .Select(group => new TimestampGroupViewModel(new TimestampGroup { Timestamp = group.Key, AssociatedLogs = group.ToList() }))
                .ToList();
            Series = selected.GroupBy(log => log.VarName)
                .Select(group => new SerieViewModel
                {
                    Name = group.Key,
                    Label = MobileWorkspace.Workspace?.Parameters.FirstOrDefault(p => p.Name == group.Key)?.Description ?? group.Key,
                    Uom = group.First().UomSymbol,
                    Source = group.OrderBy(log => log.Date).Cast<BaseDataPresentationItem>().ToList()
                })
                .ToList();
        }

        private void ExecuteDownload()
        {
            var operation = new LoadingOperation(ApplicaStrings.PleaseWait, ApplicaStrings.Loading);
            LoadingService.ExecuteOperation(operation, () => MobileWorkspace.RetrieveLogsFromDevice(operation, true));
            Reload();
        }

        private void ExecuteExport()
        {
            var selected = SelectedLogs();
            var request = new ExportRequest
            {
                DefaultFileName = LogSettingsViewModel.GetAttachmentSubtitle(),
                AskForName = true,
                PeriodLimit = selected.Count > 0 ? (selected.Min(log => log.Date), selected.Max(log => log.Date)) : ((DateTime, DateTime)?)null
            };

            var answer = IoC.Instance.Resolve<IPopupService>().ShowExport(request).Result;
            if (answer == null)
                return;

            var (name, type, period) = answer.Value;
            var samples = selected.Where(log => log.Date.Date >= period.start.Date && log.Date.Date <= period.end.Date);
            if (SelectedFilter?.VisualizationType == VisualizationType.EVENT)
                MobileWorkspace.SendEventLogs(name, samples, type, VisualizationType.EVENT);
            else
                MobileWorkspace.SendPeriodicLogs(name, samples, type, SelectedFilter?.VisualizationType ?? VisualizationType.GRAPH);
        }

        /// <summary>
        /// Opens the preset editor, which tells when there is no preset to edit
        /// </summary>
        private void ExecuteEdit()
        {
            var editor = IoC.Instance.Resolve<EditLogFilterViewModel>();
            editor.LoadedFilters = Filters;
            editor.SelectedDataFilter = SelectedFilter;
            editor.LogsForCurrentDevice = logs;
            editor.OnSave = () => TaskUtils.DoAction(Reload, nameof(Reload));
            editor.Appear();
        }
    }
}
