/*
 * Asks the user for a configuration name and passes it to the workspace's cloud configuration save
 * request, but only after the first monitoring pass has completed. The entered name is first
 * rejected if empty or if it holds a path or extension, then checked against the local
 * configurations folder, where an existing file needs the user's confirmation before the request
 * goes ahead.
 */
using System;
using System.IO;
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using ObvaVex.Commissioning.Resources;
using ObvaVex.Commissioning.WebServices;
using ObvaVex.Components.Services;
using ObvaVex.Mobile.Resources;
using ObvaVex.Utils;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Targeting.ViewModels;
using ObvaVex.Commissioning.Extensions;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    public class ConfigurationViewModel : BaseMobileNavigableViewModel
    {
        public void Configuration()
        {
            // Before the first monitoring pass completes, only an information message is shown and
            // nothing is saved.
            if (!MobileWorkspace.FirstMonitoringCompleted)
            {
                DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.InitializingParameters, DialogMessageType.Information));
                return;
            }

            string newConfigurationName = DialogService.RequestInput(new DialogInputSettings(
                String.Format(ApplicaStrings.InsertConfigurationName, CommissioningStrings.Configuration.ToLower()),
                String.Format(ApplicaStrings.SaveConfiguration, CommissioningStrings.Configuration.ToLower()),
                DialogInputType.Default,
                ApplicaStrings.Name)
            {
                // The suggested name comes from the workspace designer and is preselected, so
                // typing replaces it.
                DefaultValue = IoC.Instance.Resolve<WorkspaceDesignerViewModel>().GenerateDefaultConfigurationName(),
                IsTextSelected = true,
            });

            // A null result ends the method silently, while an empty name is reported as invalid
            // below.
            if (newConfigurationName == null)
                return;

            // A valid name must equal its own GetFileNameWithoutExtension result: "site.v2"
            // becomes "site" and "dir/a" becomes "a", so both are rejected.
            if (newConfigurationName != Path.GetFileNameWithoutExtension(newConfigurationName) || newConfigurationName == "") //Incorrect configuration file names
            {
                DialogService.ShowMessageAsync(new DialogMessageSettings(
                    String.Format(ApplicaStrings.InvalidConfigurationName, CommissioningStrings.Configuration.ToLower()),
                    null,
                    DialogMessageType.Error,
                    DialogButton.Ok),
                    2000
                );

                return;
            }

            // Only the local configurations folder is checked, using the name plus the
            // ".stconfiguration" extension.
            if (File.Exists(PathUtils.Combine(MobileWorkspace.PersonalPaths.ConfigurationsFolder, $"{newConfigurationName}.stconfiguration"))) //Configuration already exist
            {
                // Only Cancel stops here; Yes falls through to the save request with the same
                // name.
                if (DialogService.ShowMessage(new DialogMessageSettings(
                            String.Format(ApplicaStrings.LocalConfigurationAlreadyExist,
                                CommissioningStrings.Configuration.ToLower(),
                                newConfigurationName) + Environment.NewLine + ApplicaStrings.ReplaceRequest,
                            null,
                            DialogMessageType.Question,
                            DialogButton.Yes | DialogButton.Cancel)) == DialogResult.Cancel
                )
                    return; //The user do not want to replace it
            }

            MobileWorkspace.SaveCloudConfigurationRequest(newConfigurationName);
        }
    }
}
