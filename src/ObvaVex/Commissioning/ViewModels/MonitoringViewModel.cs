using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.Resources;
using ObvaVex.Components.Commands;
using ObvaVex.Components.Services;
using ObvaVex.Targeting;
using ObvaVex.Targeting.BusinessModels;
using ObvaVex.Targeting.ViewModels;
using ObvaVex.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using System.Windows.Input;

namespace ObvaVex.Commissioning.ViewModels
{
    /// <summary>
    /// ViewModel for the monitoring tab.
    /// </summary>
    public class MonitoringViewModel : WatchMultiChartViewModel, IDroppableContainer
    {
        const int MaxNrOfSeries = 15;
        bool ready;

        /// <summary>
        /// Raised when the parameter list is changed.
        /// </summary>
        public event EventHandler OnParameterListChanged;

        /// <summary>
        /// Gets the watches associated with this <see cref="MonitoringViewModel"/> instance.
        /// </summary>
        public IEnumerable<IWatch> Watches => series.Values.Select(s => s.Watch);

        /// <summary>
        /// Gets a value indicating whether it is ready to monitor parameters.
        /// </summary>
        public bool Ready
        {
            get => ready;
            private set => SetProperty(ref ready, value);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MonitoringViewModel"/> class.
        /// </summary>
        public MonitoringViewModel()
        {
        }

        /// <summary>
        /// Gets the command to remove the monitoring entry for a given watched object.
        /// </summary>
        public ICommand CmdRemoveWatchByName => cmdRemoveWatchByName ?? (cmdRemoveWatchByName = new DelegateCommand<string>(RemoveWatchByName));
        ICommand cmdRemoveWatchByName;

        /// <summary>
        /// Gets the command to clear the monitoring information.
        /// </summary>
        public ICommand CmdClear => cmdClear ?? (cmdClear = new DelegateCommand(ClearWatchesDataAsync));
        ICommand cmdClear;

        /// <summary>
        /// Gets the command to get the unit symbol. 
        /// </summary>
        public ICommand CmdGetUoM => cmdGetUoM ?? (cmdGetUoM = new DelegateCommand<ValuePair<object, string>>(GetUoM));
        ICommand cmdGetUoM;

        void GetUoM(ValuePair<object, string> args)
        {
            if (args.Item1 is ParameterWatch parameterWtch)
            {
                var uom = parameterWtch.ParameterData.UoM;
                args.Item2 = ConversionService.GetSymbol(uom);
            }
        }

        /// <summary>
        /// Adds a new variable watch entry with a given name.
        /// </summary>
        /// <param name="name">The entry name.</param>
        /// <param name="watch">The watch bound to this entry.</param>
        /// <param name="uom">The unit of measure of the watched value.</param>
        public void AddWatch(string name, IWatch watch, UnitOfMeasure uom)
        {
            AddSerie(name, watch, uom);
        }

        /// <summary>
        /// Removes a watch entry from the monitoring.
        /// </summary>
        /// <param name="name">The entry name.</param>
        public void RemoveWatch(string name)
        {
            RemoveSerie(name);
        }

        /// <summary>
        /// Removes a watch entry from the monitoring based on the name of the watched object.
        /// </summary>
        /// <param name="watchName">The watched object name.</param>
        public void RemoveWatchByName(string watchName)
        {
            TaskUtils.DoAction(() =>
            {
                var seriesName = series.Keys.FirstOrDefault(k => k.ToString() == watchName);
                if (seriesName != null)
                {
                    RemoveWatch(seriesName);
                }
            }, nameof(RemoveWatchByName));
        }

        /// <summary>
        /// Clears the entire monitoring information.
        /// </summary>
        public void ClearWatches()
        {
            foreach (var key in series.Keys.ToArray())
            {
                RemoveWatch(key);
            }
        }

        /// <summary>
        /// Override the watch changed method.
        /// </summary>
        /// <param name="watch">The watch which the operation is defined for.</param>
        /// <param name="timer">The timer associated with the <see cref="IWatch.PollingInterval"/> property.</param>
        protected override void OnWatchChanged(IWatch watch, Timer timer)
        {
            base.OnWatchChanged(watch, timer);
            OnParameterListChanged?.Invoke(this, new EventArgs());

            Ready = series != null && series.Count > 0;
        }

        /// <summary>
        /// Triggerred when a new message arrives from the active target.
        /// </summary>
        /// <param name="message">The target message.</param>
        protected override void OnTargetMessage(Targeting.Messages.TargetMessage message)
        {
            base.OnTargetMessage(message);

            switch (message.Operation)
            {
                case Targeting.Messages.TargetOperation.Connection:
                    Ready = message.Target.OnLine && series != null && series.Count > 0;
                    break;
                case Targeting.Messages.TargetOperation.Disconnection:
                    Ready = false;
                    break;
            }
        }

        /// <summary>
        /// Checks if an object can be dropped over a specific object and returns an error message if cannot. 
        /// </summary>
        /// <param name="element">The object to be dropped.</param>
        /// <returns>An empty string if can be dropped; otherwise returns an error message.</returns>
        public string CanDrop(object element)
        {
            if (TargetsManager.ActiveTarget == null || !TargetsManager.ActiveTarget.OnLine)
            {
                return CommissioningStrings.MonitoringDeviceNotConnected;
            }

            if (element is ICollection<Parameter> parameters && parameters.Count > 0)
            {
                foreach (var parameter in parameters)
                {
                    if (parameter.Watch == null)
                    {
                        return CommissioningStrings.MonitoringParameterNotMonitored;
                    }

                    if (!(parameter.DataKind.MatchWith(DataKind.Numerics)))
                    {
                        return CommissioningStrings.MonitoringParameterNotNumeric;
                    }
                }
            }

            if (series.Count >= MaxNrOfSeries)
            {
                return string.Format(CommissioningStrings.MonitoringAllowedOnly_0, MaxNrOfSeries);
            }

            return string.Empty;
        }

        /// <summary>
        /// Notifies an object that drop action were finished over a specific object. 
        /// </summary>
        /// <param name="data">The object to be dropped.</param>
        /// <param name="buttonState">The state of the mouse buttons.</param>
        /// <returns><value>true</value> if the drop action was done with success; otherwise, returns <value>false</value>.</returns>
        public bool DoDrop(object data, MouseButtonPressed buttonState)
        {
            if (data is ICollection<Parameter> parameters && parameters.Count > 0)
            {
                foreach (var parameter in parameters.Distinct())
                {
                    if (parameter != null && parameter.Watch is ParameterWatch parameterWatch)
                    {
                        AddWatch(parameter.Name, parameterWatch, parameter.UoM);
                    }

                    if (series.Count >= MaxNrOfSeries)
                    {
                        break;
                    }
                }
            }

            return true;
        }
    }
}
