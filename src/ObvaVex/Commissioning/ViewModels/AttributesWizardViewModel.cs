/*
 * Presents the workspace's parameters so their attributes can be edited in a wizard, and writes
 * the choices back when finished. The constructor keeps the workspace and immediately builds every
 * list. Plain name lists serve as the choices for the single-parameter fields. Checkable item
 * lists start checked wherever a parameter already carries the matching attribute. Each
 * single-parameter field starts with the name of the parameter that currently has that attribute,
 * or null when none does. Finish, run through CmdFinish, reads the checked items and the chosen
 * names and hands them to the workspace's UpdateParametersAttribute.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Components.Commands;
using ObvaVex.Components.ViewModels;
using ObvaVex.Targeting;

namespace ObvaVex.Commissioning.ViewModels
{
    public class AttributesWizardViewModel : BaseDialogViewModel
    {
        #region Attributes

        /// <summary>
        /// Workspace whose parameters are listed and updated; set once by the constructor before
        /// Initialize reads it.
        /// </summary>
        private Workspace workspace;

        /// <summary>
        /// The string fields hold the name of the one parameter chosen for each single-parameter
        /// attribute; each is null when no parameter had that attribute at load.
        /// </summary>
        private string alarmMasterReset;
        private ObservableCollection<string> boolParameters;
        private string dateSet;
        /// <summary>
        /// The SelectableItemViewModel lists hold one item per candidate parameter, with the
        /// parameter name as Text; the Selected flag is what Finish saves.
        /// </summary>
        private ObservableCollection<SelectableItemViewModel> cloneableParameters;
        private ObservableCollection<SelectableItemViewModel> configurableParameters;
        private ObservableCollection<string> dateTimeParameters;
        private string dateTimeZone;
        private string dateTrigger;
        private bool? isFinishButtonEnabled;
        private string legacyUoM;
        private string legacyDateTimeGet;
        private string logAlarmReset;
        private ObservableCollection<string> parameters;
        private ObservableCollection<SelectableItemViewModel> passwordParameters;
        private ObservableCollection<string> stringParameters;
        private ObservableCollection<SelectableItemViewModel> systemParameters;
        private ObservableCollection<SelectableItemViewModel> visibilityParameters;

        #endregion

        #region Properties

        public string AlarmMasterReset
        {
            get => alarmMasterReset;
            set => SetProperty(ref alarmMasterReset, value);
        }

        public IEnumerable<string> BoolParameters => boolParameters;

        public string DateSet
        {
            get => dateSet;
            set => SetProperty(ref dateSet, value);
        }

        public IEnumerable<SelectableItemViewModel> CloneableParameters => cloneableParameters;

        public IEnumerable<SelectableItemViewModel> ConfigurableParameters => configurableParameters;

        public IEnumerable<string> DateTimeParameters => dateTimeParameters;

        public string DateTimeZone
        {
            get => dateTimeZone;
            set => SetProperty(ref dateTimeZone, value);
        }

        public string DateTrigger
        {
            get => dateTrigger;
            set => SetProperty(ref dateTrigger, value);
        }

        public bool? IsFinishButtonEnabled
        {
            get => isFinishButtonEnabled;
            set => SetProperty(ref isFinishButtonEnabled, value);
        }

        public string LegacyUoM
        {
            get => legacyUoM;
            set => SetProperty(ref legacyUoM, value);
        }

        public string LegacyDateTimeGet
        {
            get => legacyDateTimeGet;
            set => SetProperty(ref legacyDateTimeGet, value);
        }

        public string LogAlarmReset
        {
            get => logAlarmReset;
            set => SetProperty(ref logAlarmReset, value);
        }

        public ObservableCollection<string> Parameters => parameters;

        public IEnumerable<SelectableItemViewModel> PasswordParameters => passwordParameters;

        public IEnumerable<string> StringParameters => stringParameters;

        public IEnumerable<SelectableItemViewModel> SystemParameters => systemParameters;

        public IEnumerable<SelectableItemViewModel> VisibilityParameters => visibilityParameters;

        #endregion

        #region Commands

        private ICommand cmdFinish;
        /// <summary>
        /// Created on first access and reused afterwards.
        /// </summary>
        public ICommand CmdFinish => cmdFinish ??
            (cmdFinish = new DelegateCommand(Finish));

        #endregion

        #region Constructors

        public AttributesWizardViewModel(Workspace workspace)
        {
            this.workspace = workspace;
            Initialize();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds every list from the workspace at construction. Password candidates are limited to
        /// the integer and string kinds, passed as one value made by OR-ing the DataKind flags.
        /// Visibility candidates are limited to Bool parameters. Cloneable and System candidates
        /// include all parameters.
        /// </summary>
        private void Initialize()
        {
            // Parameters
            parameters = GetItemCollection(workspace.Parameters);

            // Bool parameters
            boolParameters = GetItemCollection(workspace.GetParametersByDataKind(DataKind.Bool));

            // Cloneable parameters
            cloneableParameters = GetSelectableItemCollection(workspace.Parameters, ParameterAttributes.Cloneable);

            // Each item is matched back to its parameter by name, so a read-only parameter gives a
            // read-only item; password, system and visibility items get no such copy.
            foreach (var item in cloneableParameters)
            {
                var parameter = workspace.GetParameter(item.Text);
                item.ReadOnly = parameter.ReadOnly;
            }

            // Configurable parameters
            configurableParameters = GetSelectableItemCollection(workspace.Parameters.Where(item => item.HasAttribute(ParameterAttributes.Commissionable)),
                                                                 ParameterAttributes.Configurable);

            // Only parameters that already carry Commissionable are offered for Configurable; the
            // read-only flag is then copied as for cloneable items.
            foreach (var item in configurableParameters)
            {
                var parameter = workspace.GetParameter(item.Text);
                item.ReadOnly = parameter.ReadOnly;
            }

            // Date/time parameters
            dateTimeParameters = GetItemCollection(workspace.GetParametersByDataKind(DataKind.DateTime));

            // Password parameters
            passwordParameters = GetSelectableItemCollection(workspace.GetParametersByDataKind(DataKind.Uint8 | DataKind.Sint8 | DataKind.Uint16 | DataKind.Sint16 |
                                                                                               DataKind.Uint32 | DataKind.Sint32 | DataKind.Uint64 | DataKind.Sint64 |
                                                                                               DataKind.String),
                                                             ParameterAttributes.Password);

            // String parameters
            stringParameters = GetItemCollection(workspace.GetParametersByDataKind(DataKind.String));

            // System parameters
            systemParameters = GetSelectableItemCollection(workspace.Parameters, ParameterAttributes.System);

            // Visibility parameters
            visibilityParameters = GetSelectableItemCollection(workspace.GetParametersByDataKind(DataKind.Bool),
                                                               ParameterAttributes.NetworkVisibility);

            // Attribute selections (only one)
            DateSet = workspace.GetParameterWithAttribute(ParameterAttributes.DateSet)?.Name;
            // Each lookup takes the name of the parameter returned for the attribute; the
            // null-conditional leaves the field null when no parameter is found.
            DateTrigger = workspace.GetParameterWithAttribute(ParameterAttributes.DateTrigger)?.Name;
            DateTimeZone = workspace.GetParameterWithAttribute(ParameterAttributes.DateTimeZone)?.Name;
            AlarmMasterReset = workspace.GetParameterWithAttribute(ParameterAttributes.AlarmMasterReset)?.Name;
            LogAlarmReset = workspace.GetParameterWithAttribute(ParameterAttributes.LogAlarmReset)?.Name;
            // This one is looked up through LegacyParameterAttributes rather than
            // ParameterAttributes.
            LegacyUoM = workspace.GetParameterWithAttribute(LegacyParameterAttributes.UnitOfMeasure)?.Name;
            LegacyDateTimeGet = workspace.GetParameterWithAttribute(ParameterAttributes.LegacyDateTime)?.Name;
        }

        /// <summary>
        /// Takes each checked list into a name array with ToArray before any update is sent, then
        /// calls the workspace once per attribute. For example, if only items A and C are checked
        /// in the cloneable list, Cloneable is sent with the array [A, C]. An all-unchecked list
        /// sends an empty array.
        /// </summary>
        private void Finish()
        {
            // Parameter attributes
            var cloneableNames = cloneableParameters.Where(item => item.Selected).Select(item => item.Text).ToArray();
            var configurableNames = configurableParameters.Where(item => item.Selected).Select(item => item.Text).ToArray();
            var passwordNames = passwordParameters.Where(item => item.Selected).Select(item => item.Text).ToArray();
            var systemNames = systemParameters.Where(item => item.Selected).Select(item => item.Text).ToArray();
            var visibilityNames = visibilityParameters.Where(item => item.Selected).Select(item => item.Text).ToArray();

            workspace.UpdateParametersAttribute(ParameterAttributes.Cloneable, cloneableNames);
            workspace.UpdateParametersAttribute(ParameterAttributes.Configurable, configurableNames);
            workspace.UpdateParametersAttribute(ParameterAttributes.Password, passwordNames);
            workspace.UpdateParametersAttribute(ParameterAttributes.System, systemNames);
            workspace.UpdateParametersAttribute(ParameterAttributes.NetworkVisibility, visibilityNames);

            // Workspace-specific attributes
            workspace.UpdateParametersAttribute(ParameterAttributes.DateSet, dateSet);
            // The single-parameter attributes are sent as one name each, which is null when
            // nothing was chosen.
            workspace.UpdateParametersAttribute(ParameterAttributes.DateTrigger, dateTrigger);
            workspace.UpdateParametersAttribute(ParameterAttributes.DateTimeZone, dateTimeZone);
            workspace.UpdateParametersAttribute(ParameterAttributes.AlarmMasterReset, alarmMasterReset);
            workspace.UpdateParametersAttribute(ParameterAttributes.LogAlarmReset, logAlarmReset);
        }

        /// <summary>
        /// Makes one item per parameter, in input order, checked when the parameter already has the
        /// given attribute; the third constructor argument is always false here. An empty input
        /// gives an empty list.
        /// </summary>
        private ObservableCollection<SelectableItemViewModel> GetSelectableItemCollection(IEnumerable<Parameter> parameters,
                                                                                          ParameterAttributes attribute)
        {
            return new ObservableCollection<SelectableItemViewModel>(
                from item in parameters
                select new SelectableItemViewModel(item.Name, item.HasAttribute(attribute), false));
        }

        /// <summary>
        /// Projects parameters to their names only, so these lists carry no selection state;
        /// duplicate names in the input stay duplicated.
        /// </summary>
        private ObservableCollection<string> GetItemCollection(IEnumerable<Parameter> parameters)
        {
            return new ObservableCollection<string>(from item in parameters
                                                    select item.Name);
        }

        #endregion
    }
}
