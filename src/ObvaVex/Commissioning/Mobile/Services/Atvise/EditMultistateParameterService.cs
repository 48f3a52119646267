/*
 * Handles a request to edit a multistate parameter by showing a selection dialog and writing the
 * chosen state back as the parameter's value. The dialog runs inside TaskUtils.DoAction, labelled
 * with the method name. Nothing changes when the dialog returns a blank or null choice. A real
 * choice is turned into a value string through the index array. The workspace view model is then
 * told which parameter changed.
 */
using System;
using System.Linq;
using ObvaVex.Targeting;
using ObvaVex.Utils;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.WebServices.Atvise.Services;

namespace ObvaVex.Commissioning.Mobile.Services.Atvise
{
    /// <summary>
    /// Service that manages edit multistate parameter requests from Atvise screen.
    /// </summary>
    public class EditMultistateParameterService : BaseEditMultistateParameterService
    {
        public EditMultistateParameterService(WorkspaceDesignerViewModel workspaceDesignerViewModel) : base(workspaceDesignerViewModel) { }


        /// <summary>
        /// index and values are read as parallel inputs. A single index entry is a base number that
        /// the chosen position is added to, while several index entries give one value per position
        /// in values.
        /// </summary>
        protected override void ShowEditMultistateParameterView(ProfileParameter profileParameter, string[] index, string[] values)
        {
            TaskUtils.DoAction(
                () =>
                {
                    // Show edit view
                    var newValue = IoC.Instance
                        .Resolve<Components.Services.IDialogService>()
                        .SelectInput(
                            new Components.Services.DialogInputSettings(
                                profileParameter.Name,
                                null,
                                values: values.Where(v => !string.IsNullOrWhiteSpace(v)).ToArray()))
                        .FirstOrDefault();

                    // A cancelled or empty selection leaves the parameter, the selected parameter
                    // and the change command untouched.
                    if (!string.IsNullOrWhiteSpace(newValue))
                    {
                        // SelectedParameter is assigned before Value is written and before
                        // CmdParameterChanged runs with "Value".
                        workspaceDesignerViewModel.SelectedParameter = profileParameter;
                        // Position is looked up in the unfiltered values array. With index ["3"]
                        // and values ["Off","On"], choosing "On" gives 3+1 = "4". With index
                        // ["10","20"], choosing "On" gives index[1] = "20".
                        profileParameter.Value = index.Length == 1 ? (int.Parse(index[0]) + values.IndexOf(newValue)).ToString() : index[values.IndexOf(newValue)];
                        workspaceDesignerViewModel.CmdParameterChanged?.Execute("Value");
                    }
                },
                nameof(ShowEditMultistateParameterView));
        }
    }
}
