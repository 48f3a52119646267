using ObvaVex.Commissioning.Services;
using ObvaVex.Components;
using ObvaVex.Components.Commands;
using ObvaVex.Components.Services;
using ObvaVex.Components.ViewModels;
using ObvaVex.Targeting.BusinessModels;
using ObvaVex.Targeting.Messages;
using ObvaVex.Targeting.Resources;
using ObvaVex.Targeting.Services;
using ObvaVex.Utils;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Timers;
using System.Windows.Input;

namespace ObvaVex.Targeting.ViewModels
{
    /// <summary>
    /// Represents the View-Model associated to the <see cref="WatchMultiChartView"/>.
    /// </summary>
    public class WatchMultiChartViewModel : BaseOperationsViewModel
    {
        /// <summary>
        /// Factor used to calculate the time range (in milliseconds) beetween points according to sampling interval
        /// </summary>
        private const double INCREMENT_FACTOR = 0.25;
        /// <summary>
        /// Interval in milliseconds for each sample
        /// </summary>
        private const int SAMPLING_INTERVAL = 1500;

        #region Properties

        private ConversionService conversionService;
        private MultiTimeValueSerie data;
        /// <summary>
        /// Gets or sets the data serie for the chart.
        /// </summary>
        public MultiTimeValueSerie Data
        {
            get { return data; }
            set { SetProperty(ref data, value); }
        }

        private bool dataAvailable;
        /// <summary>
        /// Gets or sets if there is any data available.
        /// </summary>
        public bool DataAvailable
        {
            get { return dataAvailable; }
            set { SetProperty(ref dataAvailable, value); }
        }

        private bool anyAnalogDataAvailable;
        /// <summary>
        /// Gets or sets if there is any analog data in the chart.
        /// </summary>
        public bool AnyAnalogDataAvailable
        {
            get { return anyAnalogDataAvailable; }
            set { SetProperty(ref anyAnalogDataAvailable, value); }
        }

        private bool anyDigitalDataAvailable;
        /// <summary>
        /// Gets or sets if there is any Digital Data in the chart.
        /// </summary>
        public bool AnyDigitalDataAvailable
        {
            get { return anyDigitalDataAvailable; }
            set { SetProperty(ref anyDigitalDataAvailable, value); }

        }

        private bool isRunning;
        /// <summary>
        /// Gets or sets if the watches are being updated.
        /// </summary>
        public bool IsRunning
        {
            get { return isRunning; }
            set { SetProperty(ref isRunning, value); }
        }

        public RuntimeTarget ActiveTarget => TargetsManager.ActiveTarget as RuntimeTarget;

        /// <summary>
        /// Gets the conversion service. Lazy instantiation using IoC.
        /// </summary>
        public ConversionService ConversionService => conversionService ?? (conversionService = IoC.Instance.Resolve<ConversionService>());

        private ITargetsManager targetsManager;
        /// <summary>
        /// NULL-friendly service interface, that requires a registered service at IoC.
        /// To avoid problems, assign a default value or bind it at runtime.
        /// </summary>
        public ITargetsManager TargetsManager => targetsManager ?? (targetsManager = IoC.Instance.Resolve<ITargetsManager>());


        protected readonly ConcurrentDictionary<string, SeriesInfo> series = new ConcurrentDictionary<string, SeriesInfo>();

        #endregion

        #region Commands

        private ICommand cmdSave;
        /// <summary>
        /// ICommand to save sample. Lazy-Load pattern.
        /// </summary>
        public ICommand CmdSave
        {
            get { return cmdSave ?? (cmdSave = new DelegateCommand(() => Save())); }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Object constructor.
        /// </summary>
        public WatchMultiChartViewModel()
        {
            Data = new MultiTimeValueSerie();
            DataAvailable = false;
            AnyAnalogDataAvailable = false;
            AnyDigitalDataAvailable = false;

            ProcessOperationMinTimeWindow = 200; // milliseconds

            Messenger.Instance.Register<TargetMessage>(this, OnTargetMessage);
        }

        #endregion

       #region Serie management

        /// <summary>
        /// Adds a new Serie to the viewmodel.
        /// </summary>
        public void AddSerie(string name, IWatch watch, UnitOfMeasure uom)
        {
            if (series.ContainsKey(name))
                return;

            // Creates timer to do sampling of this serie
            var timer = new Timer(SAMPLING_INTERVAL) { AutoReset = false };
            timer.Elapsed += OnTimerElapsed;

            // Start watching value changes
            watch.ValueChanged += OnValueChanged;

            // Adds serie to the list
            series[name] = new SeriesInfo(name, watch, uom, timer);

            OnWatchChanged(watch, timer);
        }

        /// <summary>
        /// Removes a serie from the viewmodel.
        /// </summary>
        public void RemoveSerie(string name)
        {
            ProcessOperation(() =>
            {
                if (!series.ContainsKey(name))
                    return;

                var info = series[name];

                // Stops the associated timer
                info.Timer.Elapsed -= OnTimerElapsed;
                info.Timer.Dispose();

                // Stops watching for value changes
                info.Watch.ValueChanged -= OnValueChanged;

                // Updates data
                Data.RemoveSerie(info.Watch);
                UpdateAvailability();

                // Removes associations
                series.TryRemove(name, out var removed);

                // And finally removes the watch itself
                OnWatchChanged(info.Watch, info.Timer);
            }, true);
        }

        /// <summary>
        /// Updates the availability properties.
        /// </summary>
        private void UpdateAvailability()
        {
            var allCount = Data.Points.Count;
            DataAvailable = allCount > 0;
            var digCount = Data.Points.Count(p => p.Watch.DataKind.MatchWith(DataKind.BOOL));
            AnyDigitalDataAvailable = digCount > 0;
            AnyAnalogDataAvailable = digCount != allCount;
        }
        #endregion

        #region Operations

        /// <summary>
        /// Starts the watch chart (if the target is OnLine).
        /// </summary>
        public void Start()
        {
            if (ActiveTarget != null && ActiveTarget.OnLine)
            {
                IsRunning = true;
                ProcessOperation(() =>
                {
                    if (series == null || series.Count == 0)
                        return;

                    UpdateSerie();
                }, false);
            }
        }

        /// <summary>
        /// Stops the watch chart.
        /// </summary>
        public void Stop()
        {
            if (IsRunning)
            {
                ProcessOperation(() =>
                {
                    IsRunning = false;

                    // Stops all timers
                    foreach (var info in series.Values)
                        info.Timer.Stop();
                }, false); ;
            }
        }

        /// <summary>
        /// Clears current data asynchronously.
        /// </summary>
        public void ClearWatchesDataAsync()
        {
            ProcessOperationAsync(() => ClearWatchesData());
        }

        /// <summary>
        /// Clears current data.
        /// </summary>
        public virtual void ClearWatchesData()
        {
            ClearData();
        }

        protected void UpdateWatches(RuntimeTarget target)
        {
            if (series != null)
                foreach (var info in series.Values)
                    if (info.Watch is RuntimeWatch runtimeWatch)
                        runtimeWatch.Update(target);
        }

        /// <summary>
        /// Executed before ProcessOperation.
        /// </summary>
        protected override void OnProcessOperationsBegin()
        {
            var list = Data?.Points;
            if (list != null)
                list.RaiseListChangedEvents = false;
        }

        /// <summary>
        /// Executed after ProcessOperation.
        /// </summary>
        protected override void OnProcessOperationsEnd()
        {
            var list = Data?.Points;
            if (list != null)
            {
                list.RaiseListChangedEvents = true;
                DispatcherService.ExecuteOnUiThread(() => list.ResetBindings());
            }
        }

        /// <summary>
        /// Clears all data from serie.
        /// </summary>
        protected void ClearData()
        {
            if (Data != null)
            {
                ProcessOperation(() =>
                {
                    Data?.Clear();

                    DataAvailable = false;
                    AnyAnalogDataAvailable = false;
                    AnyDigitalDataAvailable = false;
                }, false);
            }
        }
        #endregion

        #region Chart management

        /// <summary>
        /// Adds a point to serie. As equal points are aggregated, this may not result in a new point.
        /// </summary>
        /// <returns>Returns the point, as it may have been merged.</returns>
        private MultiTimeValuePoint AddPoint(MultiTimeValueSerie serie, IWatch watch, DateTime time, double value)
        {
            // Creates a new point
            MultiTimeValuePoint point = new MultiTimeValuePoint(watch, time, value);

            // Calculates serie points for the watch
            var pts = serie.Points.Where(p => p.Watch == watch).OrderBy(p => p.Time).ToArray();

            // If last two points are equal, just updates the time.
            int count = pts.Length;
            if (count >= 2 && pts[count - 1].Value == point.Value && pts[count - 2].Value == point.Value
                && pts[count - 1].Time.Subtract(pts[count - 2].Time).TotalSeconds < 10)
            {
                pts[count - 1].Time = point.Time;
            }
            else // Simply adds point
            {
                serie.Points.Add(point);
            }

            // Data is available
            DataAvailable = true;

            // Type of data
            if (watch.DataKind.MatchWith(DataKind.BOOL))
                AnyDigitalDataAvailable = true;
            else
                AnyAnalogDataAvailable = true;

            // Finally returns
            return point;
        }

        /// <summary>
        /// Converts a value to UoM associated to viewmodels.
        /// </summary>
        private double ConvertValue(ValueUnion value, DataKind dataKind, UnitOfMeasure uom)
        {
            return ConversionService.ConvertValueFrom(value, dataKind, uom).ToValue<double>(dataKind);
        }

        /// <summary>
        /// Gets the subscribed time text for tick.
        /// </summary>
        private string GetTimeText(DateTime time)
        {
            return time.ToString("HH:mm:ss");
        }
        /// <summary>
        /// Returns if a watch is supported for charting.
        /// </summary>
        protected bool IsWatchSupported(IWatch watch)
        {
            return watch.DataKind.MatchWith(DataKind.ALL_BinaryValue);
        }

        /// <summary>
        /// Executed when a serie watch changes.
        /// </summary>
        protected virtual void OnWatchChanged(IWatch watch, Timer timer)
        {
            timer.Stop();
            ProcessOperationAsync(() =>
            {
                UpdateSerie();
            });
        }

        /// <summary>
        /// Updates the whole serie.
        /// </summary>
        private void UpdateSerie()
        {
            var snapshot = series.ToArray();
            foreach (var entry in snapshot)
            {
                var info = entry.Value;
                IWatch watch;

                if (info != null)
                {
                    watch = info.Watch;
                    var timer = info.Timer;
                    var uom = info.UoM;

                    if (watch != null && watch.Values.Count > 0 && IsWatchSupported(watch))
                    { 
                        int index = 0;

                        // Gets the last displayed point, if available.
                        var point = Data.Points.LastOrDefault(p => p.Watch == watch);

                        // Adds all available points since last update
                        for (; index < watch.Values.Count; index++)
                        {
                            var val = watch.Values[index];
                            if(point == null || point.Time < val.Time) // Only adds values newer than the last point
                                point = AddPoint(Data, watch, val.Time, ConvertValue(val.Value.Value, watch.DataKind, uom));
                        }

                        // If the last point is too old, just create a new one
                        if ((DateTime.Now - point.Time).TotalMilliseconds > SAMPLING_INTERVAL)
                            point = AddPoint(Data, watch, DateTime.Now, point.Value);

                        // Updates the time range.
                        UpdateTimeRange(Data, point);
                    }

                    // Start the serie timer if running
                    if (IsRunning == true)
                        timer.Start();
                }
            }
        }

        /// <summary>
        /// Updates the time range according to needs.
        /// </summary>
        private void UpdateTimeRange(MultiTimeValueSerie serie, MultiTimeValuePoint point)
        {
            var maxTime = serie.MaxTime;
            var minTime = serie.MinTime;
            var maxVisibleTime = serie.MaxVisibleTime;
            var minVisibleTime = serie.MinVisibleTime;

            // Update max time
            if (maxTime < point.Time)
                maxTime = point.Time.AddSeconds(15);
            if (minTime == MultiTimeValueSerie.DEFAULT_MIN_TIME && serie.Points.Count > 0)
                minTime = serie.Points.First().Time;


            // The range is the same for max and min time.
            var range = maxVisibleTime - minVisibleTime;
            maxVisibleTime = maxTime; // Keep Right-Aligned
            serie.MaxTime = maxTime;
            serie.MinTime = minTime;
            serie.MaxVisibleTime = maxVisibleTime;
            serie.MinVisibleTime = maxVisibleTime.Subtract(range);
        }
        #endregion

        #region Save Sample

        /// <summary>
        /// Saves current sample into a file.
        /// </summary>
        private void Save()
        {
            // Gets a path
            string path = DialogService.SaveFile(new DialogFileSettings(TargetingStrings.ChartVMSaveSample, TargetingStrings.Samples + "_" + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss") + ".xml", "*.xml"));
            // Checks if path has been selected
            if (string.IsNullOrEmpty(path))
                return;

            // Saves configuration to a file
            try
            {
                XmlUtils.ToXml(new MultiTimeValuePoints() { Points = Data.Points.ToArray() }, path, true, false, false);
            }
            catch (Exception ex)
            {
                DialogService.ShowMessage(new DialogMessageSettings(ex.Message, TargetingStrings.Error, DialogMessageType.Error, DialogButton.OK));
            }
        }
        #endregion

        #region Event Handling
        /// <summary>
        /// Event handler for Timer.Elapsed event. Updates the chart triggerd by elapsed time.
        /// </summary>
        protected virtual void OnTimerElapsed(object source, ElapsedEventArgs e)
        {
            var timer = source as Timer;

            // Process update
            ProcessOperation(() =>
            {
                // Gets watch and type associated to serie (serie is thought per watch)
                var seriesEntry = series.FirstOrDefault(p => timer == p.Value.Timer);
                if (seriesEntry.Key != null)
                {
                    var info = seriesEntry.Value;
                    var watch = info.Watch;
                    var uom = info.UoM;

                    // Only updates the UI if watch type is supported
                    if (IsWatchSupported(watch))
                    {
                        // Gets last serie point for the watch
                        var lastSeriePoint = Data?.Points.OrderBy(p => p.Time).LastOrDefault(p => p.Watch == watch);

                        // We add current timestamp
                        if (lastSeriePoint != null)
                            lastSeriePoint = AddPoint(Data, watch, DateTime.Now, lastSeriePoint.Value);

                        // Nothing available, reads the watch value
                        else if (watch.Read(out ValueUnion? readVal))
                        {
                            lastSeriePoint = AddPoint(Data, watch, DateTime.Now, ConvertValue(readVal.Value, watch.DataKind, uom));
                        }

                        // Only updates the time if we have a point
                        if (lastSeriePoint != null)
                            UpdateTimeRange(Data, lastSeriePoint);
                    }

                    // Restart timer if we're still running!
                    if (isRunning)
                        timer.Start();
                }
            }, false);
        }

        /// <summary>
        /// Event handler for watch.ValueChanged event.
        /// </summary>
        protected virtual void OnValueChanged(object sender, WatchValue e)
        {
            if (e == null) return;

            ProcessOperationAsync(() =>
            {
                var watch = sender as IWatch;

                if (IsWatchSupported(watch))
                {
                    var seriesEntry = series.FirstOrDefault(p => watch == p.Value.Watch);
                    var info = seriesEntry.Value;
                    if (info == null) 
                        return;

                    var timer = info.Timer;
                    var uom = info.UoM;

                    // Stops timer: we have data available, new values will be got OnValueChanged
                    timer.Stop();

                    if (isRunning == true)
                    {
                        // Gets point to add to serie, with converted value
                        var point = AddPoint(Data, watch, e.Time, ConvertValue(e.Value.Value, watch.DataKind, uom));

                        // Refreshes the view
                        UpdateTimeRange(Data, point);

                        // Starts serie timer according to sampling interval
                        timer.Start();
                    }
                }
            });
        }

        /// <summary>
        /// Executed when message to Target message is received.
        /// </summary>
        /// <param name="message">The target message.</param>
        protected virtual void OnTargetMessage(TargetMessage message)
        {
            switch (message.Operation)
            {
                case TargetOperation.BeforeTargetChange:
                case TargetOperation.BeforeTargetUpdate:
                    TaskUtils.DoAction(() =>
                    {
                        Stop();
                        if (series != null && series.Count > 0)
                            ClearWatchesData();
                    }, "WatchMultiChartViewModel.ClearWatches");
                    break;

                case TargetOperation.AfterTargetChange:
                case TargetOperation.AfterTargetUpdate:
                    TaskUtils.DoAction(() =>
                    {
                        if (series != null)
                        {
                            UpdateWatches(ActiveTarget);
                            Start();
                        }
                    }, "WatchMultiChartViewModel.UpdateWatches");
                    break;

                case TargetOperation.Connection:
                    Start();
                    break;
                case TargetOperation.BeforeDisconnection:
                    Stop();
                    break;
                case TargetOperation.AfterDisconnection:
                    break;
                default:
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Represents a serie with all its info
        /// </summary>
        public class SeriesInfo
        {
            public string Name;
            public IWatch Watch;
            public UnitOfMeasure UoM;
            public Timer Timer;

            public SeriesInfo(string name, IWatch watch, UnitOfMeasure uom, Timer timer)
            {
                Name = name;
                Watch = watch;
                UoM = uom;
                Timer = timer;
            }
        }
    }
}
