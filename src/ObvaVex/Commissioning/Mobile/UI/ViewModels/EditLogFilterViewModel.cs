/*
 * Backs the page that edits one saved data filter (a named set of log variables or live
 * parameters) and writes the result to two personal INI files. Appear checks that a filter and the
 * loaded filters are present, then builds LogCollection either from the active profile's
 * parameters (LIVE) or from the device's log items. Update sets each variable's visibility from
 * the workspace's visible parameters or search text. Save and reset resolve the dialog service
 * from IoC and finish by calling OnSave and Disappear. OnAppear and OnDisappear attach and detach
 * the visible-parameters listener.
 */
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.Services;
using ObvaVex.Commissioning.Mobile.Services.Contracts;
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using ObvaVex.Commissioning.Resources;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Components;
using ObvaVex.Components.Commands;
using ObvaVex.Components.Services;
using ObvaVex.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Input;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
  public class EditLogFilterViewModel : BaseMobileNavigableViewModel
  {
    private string iniMeaningfulName;
    private IniDataFilter selectedDataFilter;
    private List<IniDataFilter> loadedFilters;
    private List<LogItem> logsForCurrentDevice;
    private ObservableCollection<FilterLogViewModel> logCollection;
    private ICommand cmdSaveFilter;
    private ICommand cmdResetFilter;

    public string IniMeaningfulName
    {
      get
      {
        // Caches the filter's name on first read; once the field holds a value, later
        // SelectedDataFilter changes do not replace it, so the change notification re-reads the
        // cached name.
        iniMeaningfulName = iniMeaningfulName ?? SelectedDataFilter?.FilterName;
        return iniMeaningfulName;
      }
      set
      {
        if (SetProperty(ref iniMeaningfulName, value))
        {
          OnPropertyChanged(nameof(PersonalIniSectionName));
        }
      }
    }

    /// <summary>
    /// Used as the INI section name on save; equal to FilterKey, so the section removed before
    /// saving is the same one rewritten.
    /// </summary>
    public string PersonalIniSectionName => SelectedDataFilter.FilterKey;

    public IniDataFilter SelectedDataFilter
    {
      get => selectedDataFilter;
      set
      {
        if (SetProperty(ref selectedDataFilter, value))
        {
          OnPropertyChanged(nameof(IniMeaningfulName));
        }
      }
    }

    /// <summary>
    /// Created empty on first read, so Count and LINQ calls in Appear never see null.
    /// </summary>
    public List<IniDataFilter> LoadedFilters
    {
      get => loadedFilters ?? (loadedFilters = new List<IniDataFilter>());
      set => SetProperty(ref loadedFilters, value);
    }

    public List<LogItem> LogsForCurrentDevice
    {
      get => logsForCurrentDevice ?? (logsForCurrentDevice = new List<LogItem>());
      set => SetProperty(ref logsForCurrentDevice, value);
    }

    public ObservableCollection<FilterLogViewModel> LogCollection
    {
      get => logCollection;
      set => SetProperty(ref logCollection, value);
    }

    /// <summary>
    /// Raised after a save or a reset so the caller can refresh its own filter list.
    /// </summary>
    public Action OnSave { get; set; }

    public ICommand CmdSaveFilter
    {
      get
      {
        return cmdSaveFilter ?? (cmdSaveFilter =
          new DelegateCommand(ExecuteSaveFilter));
      }
    }

    public ICommand CmdResetFilter
    {
      get
      {
        return cmdResetFilter ?? (cmdResetFilter =
          new DelegateCommand(ExecuteResetFilter));
      }
    }

    public EditLogFilterViewModel()
    {
      // Clearing the search text makes every variable visible in the non-live Update, because
      // IndexOf of an empty string returns 0.
      MobileWorkspace.SearchText = string.Empty;
      PageTitle = ApplicaStrings.Edit;
    }

    public override void Appear()
    {
      base.Appear();

      // Checks run in this order: missing filter or filter list first, then LIVE filters skip the
      // variable check, which looks at every loaded filter, not only the selected one.
      if (SelectedDataFilter == null || LoadedFilters.Count <= 0)
      {
        CannotLoadFilters();
        return;
      }

      if (SelectedDataFilter.VisualizationType == VisualizationType.LIVE)
      {
        LoadDataForLive();
        return;
      }

      if (!LoadedFilters.SelectMany(f => f.DataAssociation.SelectMany(assoc => assoc.Vars)).Any())
      {
        CannotLoadFilters();
        return;
      }

      LoadDataForLogs();
    }

    public void OnAppear()
    {
      MobileWorkspace.VisibleParameters.ListChanged += VisibleParameters_ListChanged;
    }

    public void OnDisappear()
    {
      MobileWorkspace.VisibleParameters.ListChanged -= VisibleParameters_ListChanged;
    }

    private void LoadDataForLogs()
    {
      var logList = new List<FilterLog>();
      // One FilterLog per distinct log name among filters of the selected type; its variables are
      // the distinct, sorted VarName values of device log items whose trimmed LogName matches,
      // marked selected when any Vars entry of the selected filter has that value.
      LoadedFilters
        .Where(f => f.VisualizationType == SelectedDataFilter.VisualizationType)
        .SelectMany(f => f.DataAssociation.Select(a => a.LogName))
        .Distinct()
        .ForEach(logName => logList.Add(new FilterLog
        {
          Name = logName,
          Variables = LogsForCurrentDevice.Where(l => l.LogName.Trim() == logName.Trim())
              .Select(l => l.VarName)
              .Distinct()
              .OrderBy(varName => varName)
              .Select(varName => new FilterVariable
              {
                VariableName = varName,
                IsSelected = SelectedDataFilter.DataAssociation?.SelectMany(a => a.Vars).Any(item => item.Value == varName) ?? false,
                LogName = logName
              }).ToList()
        }));

      // Logs with no matching device variables are dropped; if none remain, the page closes with
      // an error.
      LogCollection = new ObservableCollection<FilterLogViewModel>(logList.Where(f => f.Variables.Count > 0).Select(t => new FilterLogViewModel(t)));
      var firstFilter = LogCollection.FirstOrDefault();

      if (firstFilter == null)
      {
        CannotLoadFilters();
        return;
      }

      firstFilter.IsExpanded = true;
      Update();
    }

    private void LoadDataForLive()
    {
      try
      {
        var logList = new List<FilterLog>();
        FilterLog fl = new FilterLog
        {
          Name = SelectedDataFilter.DataAssociation.FirstOrDefault()?.LogName,
          MeaningfulName = CommissioningStrings.Parameters,
          Variables = new List<FilterVariable>()
        };
        // AddRange throws ArgumentNullException when there is no active profile or parameter list,
        // which the catch turns into CannotLoadFilters.
        fl.Variables.AddRange(MobileWorkspace.ActiveProfile?.Parameters?.Select(param => new FilterVariable
        {
          IsSelected = SelectedDataFilter.DataAssociation?.SelectMany(a => a.Vars).Any(item => item.Value == param.Name) ?? false,
          LogName = CommissioningStrings.Parameters,
          VariableName = param.Name,
          VariableDescription = param.Description
        }));
        logList.Add(fl);

        LogCollection = new ObservableCollection<FilterLogViewModel>(logList.Select(t => new FilterLogViewModel(t)));
        // Exactly one log is built here, so the first item always exists and is expanded.
        LogCollection.FirstOrDefault().IsExpanded = true;
        Update();
      }
      catch (Exception) { CannotLoadFilters(); }
    }

    private void Update()
    {
      LogCollection.ForEach(l =>
      {
        // LIVE variables are visible only when named in VisibleParameters; others match the search
        // text case-insensitively in name or description, e.g. search "temp" shows "MotorTemp".
        if (SelectedDataFilter.VisualizationType == VisualizationType.LIVE)
          l.Variables.ForEach(v => v.IsVisibile = MobileWorkspace.VisibleParameters.Any(p => p.Name.Equals(v.VariableName)));
        else
          l.Variables.ForEach(v => v.IsVisibile = v.VariableName.IndexOf(MobileWorkspace.SearchText, StringComparison.OrdinalIgnoreCase) >= 0 || v?.VariableDescription?.IndexOf(MobileWorkspace.SearchText, StringComparison.OrdinalIgnoreCase) >= 0);
        l.Update();
      });
    }

    /// <summary>
    /// After a Yes answer, restores the workspace presets for this filter key, shows a short
    /// confirmation, notifies the caller and closes.
    /// </summary>
    private void ExecuteResetFilter()
    {
      TaskUtils.DoAction(() =>
      {
        if (IoC.Instance.Resolve<IDialogService>().ShowMessage
          (new DialogMessageSettings(ApplicaStrings.LogFeatureRestoreCurrentFilter,
          ApplicaStrings.AreYouSure, DialogMessageType.Question, DialogButton.YesNo)) != DialogResult.Yes)
          return;

        MobileWorkspace.ResetLogPresets(new[] { SelectedDataFilter.FilterKey });

        IoC.Instance.Resolve<IDialogService>().ShowMessageAsync(new DialogMessageSettings(
         ApplicaStrings.OperationComplete,
         buttons: DialogButton.Ok), timeoutMilliseconds: 2000);

        OnSave?.Invoke();

        Disappear();
      }, "ExecuteResetFilter");
    }

    private void ExecuteSaveFilter()
    {
      // A blank name stops the save before any file is touched.
      if (string.IsNullOrWhiteSpace(IniMeaningfulName))
        return;


      TaskUtils.DoAction(() =>
      {
        if (SelectedDataFilter.VisualizationType != VisualizationType.EVENT)
        {
          // Non-event filters may hold at most 7 selected variables; with 8 the warning is shown
          // and nothing is written.
          if (LogCollection.SelectMany(log => log.Variables.Where(v => v.IsSelected)).Count() > 7)
          {
            IoC.Instance.Resolve<IDialogService>().ShowMessage(new DialogMessageSettings(
                     string.Format(ApplicaStrings.MaxPresetLimitExceeded_0, 7),
                     ApplicaStrings.Warning, buttons: DialogButton.Ok));
            return;
          }
        }

        INIFile personalDataIniFile = new INIFile(PathUtils.Combine(MobileWorkspace.PersonalPaths.DataPresentationFolder, Constants.DATA_INI_FILE_NAME)) { Encoding = Encoding.UTF8 };
        INIFile meaningfulDataIniFile = new INIFile(PathUtils.Combine(MobileWorkspace.PersonalPaths.DataPresentationFolder, Constants.DESCR_INI_FILE_NAME)) { Encoding = Encoding.UTF8 };

        // The folder must exist before the INI files are saved into it.
        System.IO.Directory.CreateDirectory(MobileWorkspace.PersonalPaths.DataPresentationFolder);
        if (personalDataIniFile.SectionExists(SelectedDataFilter.FilterKey))
        {
          personalDataIniFile.Remove(SelectedDataFilter.FilterKey);
        }
        if (meaningfulDataIniFile.SectionExists(SelectedDataFilter.FilterKey))
        {
          meaningfulDataIniFile.Remove(SelectedDataFilter.FilterKey);
        }

        personalDataIniFile.Add(PersonalIniSectionName, "type", SelectedDataFilter.VisualizationType.ToString().ToLower());
        personalDataIniFile.Add(PersonalIniSectionName, "isCustom", "true");
        meaningfulDataIniFile.Add(PersonalIniSectionName, PersonalIniSectionName, IniMeaningfulName);
        // Counts only written logs, so keys stay contiguous: two logs with selections give 0.log,
        // 0.vars, 1.log, 1.vars.
        int counter = 0;

        LogCollection.ForEach(log =>
        {
          // Logs with a blank meaningful name or no selected variables add no keys.
          if (string.IsNullOrWhiteSpace(log.MeaningfulName) ||
            !log.Variables.Any(var => var.IsSelected))
          {
            return;
          }

          // LIVE filters store the fixed log name "Parameters"; vars holds the selected names
          // joined by commas.
          personalDataIniFile.Add(PersonalIniSectionName, counter.ToString() + ".log", SelectedDataFilter.VisualizationType == VisualizationType.LIVE ? "Parameters" : log.Name);
          personalDataIniFile.Add(PersonalIniSectionName, counter.ToString() + ".vars", string.Join(",",
           log.Variables.Where(var => var.IsSelected).Select(var => var.VariableName)));

          counter++;
        });

        personalDataIniFile.Save();
        meaningfulDataIniFile.Save();

        Disappear();
        OnSave?.Invoke();
      }, "ExecuteSaveFilter");

    }

    private void CannotLoadFilters()
    {
      // Closes the page first, then shows an error that dismisses itself after 2000 ms.
      Disappear();
      IoC.Instance.Resolve<IDialogService>()
        .ShowMessageAsync(new DialogMessageSettings(ApplicaStrings.NeededDataMissing,
                ApplicaStrings.Error,
                 buttons: DialogButton.Ok),
                 timeoutMilliseconds: 2000);
    }

    private void VisibleParameters_ListChanged(object sender, ListChangedEventArgs e)
    {
      // Only structural list changes rebuild visibility; ItemChanged and property descriptor
      // changes are ignored.
      switch (e.ListChangedType)
      {
        case ListChangedType.Reset:
        case ListChangedType.ItemAdded:
        case ListChangedType.ItemDeleted:
        case ListChangedType.ItemMoved:
          Update();
          break;
      }
    }
  }
}
