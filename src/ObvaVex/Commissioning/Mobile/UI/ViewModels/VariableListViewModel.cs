/*
 * Backs the parameter list page. FilteredParameters holds the visible parameters, narrowed to the
 * current configuration's parameters when one is set, and optionally reduced and reordered by
 * OrderedParamFilter. The list is rebuilt from the workspace's visible parameters in the
 * constructor, whenever CurrentConfiguration is assigned, and on structural changes to that list.
 * Selecting an item opens its edit popup and the selection is cleared at once. Commands open the
 * filter page and the pending-changes page.
 */
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.Services.Contracts;
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using ObvaVex.Components.Commands;
using ObvaVex.Components.Services;
using ObvaVex.Utils;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
	public class VariableListViewModel : InteractionCommandsViewModel
	{
		private bool? showFilterButton = null;
		public bool ShowFilterButton
		{
			// Until a value is assigned, the button follows whether the workspace has any tags.
			get { return showFilterButton ?? MobileWorkspace.HasAvailableTags; }
			set { SetProperty(ref showFilterButton, value); }
		}

		private bool showFilterText = true;
		public bool ShowFilterText
		{
			get => showFilterText;
			set => SetProperty(ref showFilterText, value);
		}

		private string applyChangesImageSource = "ic_toolbar_apply.png";
		public string ApplyChangesImageSource
		{
			get => applyChangesImageSource;
			set => SetProperty(ref applyChangesImageSource, value);
		}

		public string[] OrderedParamFilter { get; set; }

		private Parameter selectedParameter;

		public Parameter SelectedParameter
		{
			get => selectedParameter;
			set
			{
				// Clearing the selection makes the same item selectable again. Tracing it:
				// selecting P opens P's editor, then the nested set to null changes the field,
				// skips the popup, and sets null once more; that last SetProperty reports no
				// change, so the recursion stops.
				if (SetProperty(ref selectedParameter, value))
				{
					if (selectedParameter != null)
					{
						// Parameters without a value are not opened for editing.
						if(selectedParameter.ValueUnion.HasValue)
						{
							IoC.Instance.Resolve<IPopupService>().EditParam(selectedParameter);
						}
					}

					SelectedParameter = null;
				}
			}
		}

		private Configuration currentConfiguration = null;
		public Configuration CurrentConfiguration
		{
			get => currentConfiguration;
			set
			{
				currentConfiguration = value;
				// Reassigning the list runs the FilteredParameters setter, which narrows it to the
				// new configuration.
				FilteredParameters = MobileWorkspace.VisibleParameters.ToList();
				OnPropertyChanged(nameof(FilteredParameters));
			}
		}

		private IList<Parameter> filteredParameters = null;
		public IList<Parameter> FilteredParameters
		{
			get
			{
				// With a non-empty filter only named parameters are returned, ordered by their
				// position in the filter: filter ["B","A"] over A, B, C gives B, A.
				if (OrderedParamFilter?.Length > 0)
				{
					IList<Parameter> filteredParametersResult =
						filteredParameters?
						.Where(p => OrderedParamFilter.Contains(p.Name))
						.OrderBy(p => OrderedParamFilter.IndexOf(p.Name))
						.ToList();
					// A null backing list is replaced by an empty list, so the getter does not
					// return null.
					if (filteredParametersResult == null)
					{
						IList<Parameter> list = new List<Parameter>();
						return (filteredParameters = (List<Parameter>)list);
					}

					return filteredParametersResult;
				}
				else
				{
					if (filteredParameters == null)
					{
						IList<Parameter> list2 = new List<Parameter>();
						return (filteredParameters = (List<Parameter>)list2);
					}

					return filteredParameters;
				}
			}
			set
			{
				// With a configuration, the stored list is the configuration's parameters whose
				// names appear in value, in configuration order; without one, value is stored as
				// is.
				SetProperty(ref filteredParameters, (CurrentConfiguration != null ? CurrentConfiguration.Parameters.Where((configurationParameter) => value.Any((parameter) =>
				{
					return parameter.Name.Equals(configurationParameter.Name);
				})).Select(p => (Parameter)p).ToList() : value));
			}
		}

		/// <summary>
		/// The parameter source is the current configuration when set, otherwise the active
		/// profile.
		/// </summary>
		private List<Parameter> Parameters => (CurrentConfiguration != null ? (IEnumerable<Parameter>)CurrentConfiguration.Parameters : MobileWorkspace.ActiveProfile.Parameters).ToList();

		public ICommand OpenFiletersPage { get; }
		public ICommand ApplyChanges
		{
			get { return applyChangesCommand ?? (applyChangesCommand = new DelegateCommand(ExecuteApplyChanges)); }
		}

		public VariableListViewModel() : base()
		{
			// Each new page starts with an empty search and every tag filter disabled.
			MobileWorkspace.SearchText = string.Empty;

			// Reset All Existing Filters
			foreach (var item in MobileWorkspace.AvailableTags)
				item.Enabled = false;

			OpenFiletersPage = new DelegateCommand(ExecuteOpenFiletersPage);

			PageTitle = ApplicaStrings.ParameterList;

			FilteredParameters = MobileWorkspace.VisibleParameters.ToList();

			// Keeps the list in step with the workspace; the finalizer removes this handler.
			MobileWorkspace.VisibleParameters.ListChanged += VisibleParameters_ListChanged;

		}

		~VariableListViewModel()
		{
			MobileWorkspace.VisibleParameters.ListChanged -= VisibleParameters_ListChanged;
		}

		private void ExecuteOpenFiletersPage()
		{
			IoC.Instance.Resolve<FilterViewModel>().Appear();
		}

		private void ExecuteApplyChanges()
		{
			// The changes page receives the configuration only when one is set.
			ChangesListViewModel vwModel = MasterPageViewModel.ChangesListViewModelFactory();
			if (CurrentConfiguration != null)
				vwModel.CurrentConfiguration = CurrentConfiguration;
			vwModel.Appear();
		}

		private ICommand applyChangesCommand;

		private void VisibleParameters_ListChanged(object sender, ListChangedEventArgs e)
		{
			// Only structural changes rebuild the list; other change types, such as ItemChanged,
			// are ignored.
			switch (e.ListChangedType)
			{
				case ListChangedType.Reset:
				case ListChangedType.ItemAdded:
				case ListChangedType.ItemDeleted:
				case ListChangedType.ItemMoved:
					FilteredParameters = MobileWorkspace.VisibleParameters.ToList();
					break;
			}
		}
	}
}
