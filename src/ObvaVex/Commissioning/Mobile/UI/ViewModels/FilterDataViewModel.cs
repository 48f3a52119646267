/*
 * Models a two-level, collapsible list of logs and their variables used to filter data. FilterLog
 * and FilterVariable hold the plain data. FilterVariableViewModel wraps one variable and writes
 * selection and visibility straight into it. FilterLogViewModel is itself the observable
 * collection of its visible variables, filled only while the group is expanded. Because rows are
 * rebuilt from the shared FilterVariable objects on each expand, selection survives collapsing and
 * reopening a group.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using ObvaVex.Commissioning.Mobile.UI.ViewModels.Diagnostics;
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using ObvaVex.Components.Commands;
using ObvaVex.Components.Entities;
using Xamarin.Forms;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    public class FilterVariable
    {
        public bool IsSelected { get; set; }

        public bool IsVisibile { get; set; }

        public string VariableName { get; set; }

        public string VariableDescription { get; set; }

        public string LogMeaningfulName { get; set; }

        public string LogName { get; set; }
    }

    public class FilterLog
    {
        public string Key { get; set; }

        public string Name { get; set; }

        public string MeaningfulName { get; set; }
        public List<FilterVariable> Variables { get; set; }
    }

    /// <summary>
    /// Holds no copy of the values: both setters change the wrapped FilterVariable and notify only
    /// when the value differs, so every wrapper of the same variable reads the same state.
    /// </summary>
    public class FilterVariableViewModel : NotificableEntity
    {

        private FilterVariable data;
        public string VarName => data.VariableName;

        public string VarDesc => data.VariableDescription;

        public string LogName => data.LogName;

        public string LogMeaningfulName => data.LogMeaningfulName;


        public bool IsSelected
        {
            get => data.IsSelected;
            set
            {
                if (data.IsSelected != value)
                {
                    data.IsSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }


        public bool IsVisible
        {
            get => data.IsVisibile;
            set
            {
                if (data.IsVisibile != value)
                {
                    data.IsVisibile = value;
                    OnPropertyChanged(nameof(IsVisible));
                }
            }
        }


        public FilterVariableViewModel(FilterVariable data)
        {
            // A null variable is rejected here because every getter dereferences it.
            this.data = data ?? throw new System.ArgumentNullException(nameof(data));
        }
    }




    public class FilterLogViewModel : RangeObservableCollection<FilterVariableViewModel>
    {
        FilterLog log;

        public string Key => log?.Key;

        public string Name => log?.Name;

        /// <summary>
        /// Falls back to Name when MeaningfulName is blank, and to empty text when there is no log;
        /// a log named "L1" with a meaningful name of "  " shows "L1".
        /// </summary>
        public string MeaningfulName => ((log == null) ? string.Empty : ((string.IsNullOrWhiteSpace(log.MeaningfulName)) ? log.Name : log.MeaningfulName));

        public List<FilterVariable> Variables => log?.Variables ?? new List<FilterVariable>();


        private bool isExpanded = false;
        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                try
                {
                    if (isExpanded != value)
                    {
                        isExpanded = value;
                        OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsExpanded)));
                        Update(); 
                    }
                }
                catch { }
            }
        }

        ICommand cmdRefreshItems;

        /// <summary>
        /// The command toggles whichever log is passed as its parameter, which need not be this
        /// instance.
        /// </summary>
        public ICommand CmdRefreshItems => cmdRefreshItems ?? (cmdRefreshItems = new DelegateCommand<FilterLogViewModel>(RefreshItems));

        public FilterLogViewModel(FilterLog log)
        {
            this.log = log;
        }
    

        void RefreshItems(FilterLogViewModel sample)
        {
            sample.IsExpanded = !sample.IsExpanded;
        }

        /// <summary>
        /// Clear runs first, so collapsing empties the group; expanding adds fresh wrappers for
        /// only the variables flagged visible, in the log's order. Changes to visibility reach the
        /// rows only after the next Update.
        /// </summary>
        public void Update()
        {
            Clear();
            if (isExpanded)
            {
                AddRange(log.Variables
                            .Where(entry => entry.IsVisibile)
                            .Select(entity => new FilterVariableViewModel(entity)));
            }           
        }



    }
}
