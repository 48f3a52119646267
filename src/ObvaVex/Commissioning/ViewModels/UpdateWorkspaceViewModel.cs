/*
 * Holds the list of parameter changes shown in the update workspace dialog, where each entry pairs
 * a parameter with the kind of change made to it.
 */
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

using ObvaVex.Components.ViewModels;

namespace ObvaVex.Commissioning.ViewModels
{
    public class UpdateWorkspaceViewModel : BaseDialogViewModel
    {
		public IEnumerable<ParameterChangeViewModel> Changes
		{
			get => changes;
			set => this.SetProperty(ref changes, value);
		}
		/// <summary>
		/// Starts empty rather than null, so a bound list has something to enumerate before Changes
		/// is set.
		/// </summary>
		private IEnumerable<ParameterChangeViewModel> changes = Enumerable.Empty<ParameterChangeViewModel>();

		public UpdateWorkspaceViewModel()
		{
		}
	}

    public class ParameterChangeViewModel
    {
        public ParameterChangeKind Change { get; }

        /// <summary>
        /// Read through Parameter on each access, so the parameter given to the constructor must
        /// not be null.
        /// </summary>
        public string Name => Parameter.Name;

        public ObvaVex.Commissioning.DataModels.ParameterData Parameter { get; }

        public ParameterChangeViewModel(ObvaVex.Commissioning.DataModels.ParameterData parameter,
            ParameterChangeKind change)
        {
            Parameter = parameter;
            Change = change;
        }
    }
}
