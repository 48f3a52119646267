/*
 * Clone runs its whole flow inside a loading operation. It refuses to continue until the workspace
 * reports that its first monitoring pass has finished. It then asks for a configuration name,
 * prefilled with a generated default, and rejects invalid names. If a ".stclone" file with that
 * name already exists in the personal configurations folder, it asks before replacing it. Finally
 * it hands the name to the workspace to save the clone, and every early return ends the operation
 * without saving.
 */
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Components.Services;
using ObvaVex.Utils;
using System.IO;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    /// <summary>
    /// ViewModel que representa la vista para realizar el clonado de parámetros.
    /// </summary>
    public class CloneViewModel : BaseMobileNavigableViewModel
    {
        /// <summary>
        /// Crea una nueva instancia de la clase <see cref="CloneViewModel"/>.
        /// </summary>
        public CloneViewModel()
        {
        }

        /// <summary>
        /// Lanza el clonado de la configuración leyendo el equipo.
        /// </summary>
        public void Clone()
        {
            LoadingOperation loadingOp = new LoadingOperation(ApplicaStrings.PleaseWait, ApplicaStrings.Loading, 0, -1);
            IoC.Instance.Resolve<ILoadingService>().ExecuteOperationAsync(loadingOp, () =>
            {
                // Until the first monitoring pass is done, the user gets an attention message and
                // nothing is saved.
                if (!MobileWorkspace.FirstMonitoringCompleted)
                {
                    DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.InitializingParameters, DialogMessageType.Attention, DialogButton.OK));
                    return;
                }

                string configName = DialogService.RequestInput(new DialogInputSettings(string.Format(ApplicaStrings.InsertConfigurationName, ApplicaStrings.Clone.ToLower()),
                                                                                        string.Format(ApplicaStrings.SaveConfiguration, ApplicaStrings.Clone.ToLower()), DialogInputType.NoPasswordHidden, ApplicaStrings.Name)
                                                                                        {
                                                                                            IsTextSelected = true,
                                                                                            DefaultValue = IoC.Instance.Resolve<WorkspaceDesignerViewModel>().GenerateDefaultConfigurationName(),
                                                                                        });

                // A null name ends the flow silently, with no error message.
                if (configName == null)
                    return;

                // GetFileNameWithoutExtension strips folders and the last extension, so any name
                // it changes is rejected, as is the empty string. For example, "a/b" becomes "b"
                // and "plant.v2" becomes "plant".
                if (configName != Path.GetFileNameWithoutExtension(configName) || configName == "")
                {
                    DialogService.ShowMessageAsync(new DialogMessageSettings(string.Format(ApplicaStrings.InvalidConfigurationName, ApplicaStrings.Clone.ToLower()), null,
                                                                             DialogMessageType.Error, DialogButton.OK), 2000);
                    return;
                }

                // The target file is the name plus ".stclone"; answering No keeps the existing
                // file and stops here.
                if (File.Exists(PathUtils.Combine(MobileWorkspace.PersonalPaths.ConfigurationsFolder, configName + ".stclone")))
                {
                    if (DialogService.ShowMessage(new DialogMessageSettings(string.Format(ApplicaStrings.LocalConfigurationAlreadyExist, ApplicaStrings.Clone.ToLower(), configName) + 
                                                                            System.Environment.NewLine + ApplicaStrings.ReplaceRequest,
                                                                            null, DialogMessageType.Question, DialogButton.YesNo)) == DialogResult.No)
                        return;
                }

                // The checked name goes to the workspace without its extension.
                MobileWorkspace.SaveCloneConfiguration(configName);
            });
        }
    }
}
