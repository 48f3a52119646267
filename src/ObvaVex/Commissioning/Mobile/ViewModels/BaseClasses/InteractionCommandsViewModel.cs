/*
 * Adds shared commands for opening the alarm list, opening the clone page and saving the current
 * configuration to the cloud, each created on first access. Initialize subscribes to NFC project
 * changes and Release unsubscribes, so the two must be called in pairs to avoid duplicate
 * handlers. On a project change, the handler asks the user and then either closes the workspace or
 * subscribes again to keep listening.
 */
using System;
using System.ComponentModel;
using System.IO;
using ObvaVex.Commissioning.Mobile.NFC.Events;
using ObvaVex.Components.Commands;
using ObvaVex.Components.Services;
using ObvaVex.Utils;
using System.Windows.Input;using ObvaVex.Commissioning.ViewModels;using ObvaVex.Commissioning.Resources;using GDS.XLSX;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.UI.ViewModels;

namespace ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses
{
    public abstract class InteractionCommandsViewModel : BaseMobileNavigableViewModel
    {
        #region Properties

        private ICommand goToAlarmsCommand;
        public ICommand GoToAlarms => goToAlarmsCommand ?? (goToAlarmsCommand = new DelegateCommand(ExecuteGoToAlarms));

        private ICommand createConfigurationCommand;
        public ICommand CreateConfiguration => createConfigurationCommand ?? (createConfigurationCommand = new DelegateCommand(ExecuteCreateConfiguration));

        private ICommand cloneMachineCommand;
        public ICommand CloneMachineCommand => cloneMachineCommand ?? (cloneMachineCommand = new DelegateCommand(ExecuteCloneMachine));

        #endregion
        #region Public Methods

        public override void Initialize()
        {
            base.Initialize();
            NFCManager.ProjectChanged += NfcService_ProjectChanged;
        }

        public override void Release()
        {
            NFCManager.ProjectChanged -= NfcService_ProjectChanged;

            base.Release();
        }

        #endregion

        #region Command Invocation

        private void ExecuteGoToAlarms()
        {
            IoC.Instance.Resolve<AlarmListViewModel>().Appear();
        }

        private void ExecuteCloneMachine()
        {
            IoC.Instance.Resolve<CloneViewModel>().Appear();
        }

        /// <summary>
        /// Runs through TaskUtils.DoAction. It refuses to save until the workspace has completed
        /// its first monitoring pass. It then asks for a name prefilled with a generated default,
        /// and a blank answer cancels without any message.
        /// </summary>
        private void ExecuteCreateConfiguration()
        {
            TaskUtils.DoAction(() =>
            {
                if (!MobileWorkspace.FirstMonitoringCompleted)
                {
                    DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.InitializingParameters, DialogMessageType.Wait, DialogButton.OK));
                    return;
                }
                var defaultName = IoC.Instance.Resolve<WorkspaceDesignerViewModel>().GenerateDefaultConfigurationName();
                string configName = DialogService.RequestInput(new DialogInputSettings(string.Format(ApplicaStrings.SaveConfiguration, CommissioningStrings.Configuration.ToLower()),
                    string.Format(ApplicaStrings.InsertConfigurationName, CommissioningStrings.Configuration.ToLower()), defaultName));
                if (!string.IsNullOrWhiteSpace(configName))
                {
                    // Rejects any name that changes when passed through
                    // Path.GetFileNameWithoutExtension, such as names with a dot or a directory
                    // separator. For example, "site.v2" becomes "site" and "a/b" becomes "b", so
                    // both are refused with a validation message.
                    if(configName != Path.GetFileNameWithoutExtension(configName) || string.IsNullOrWhiteSpace(configName))
                    {
                        DialogService.ShowMessageAsync(new DialogMessageSettings(string.Format(ApplicaStrings.InvalidConfigurationName, CommissioningStrings.Configuration.ToLower()),
                            DialogMessageType.Validation, DialogButton.OK), 2000);
                        return;
                    }
                    MobileWorkspace.SaveCloudConfigurationRequest(configName);
                }
            });
           
        }

        private void NfcService_ProjectChanged(object sender, NFCHeaderEventArg e)
        {
            // Unsubscribes before showing the blocking dialog, so further project-change events
            // are not handled here while it is open. The handler is attached again only when the
            // user does not confirm.
            NFCManager.ProjectChanged -= NfcService_ProjectChanged;
            if (DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.ProjectChanged, DialogMessageType.Wait, DialogButton.OK)) == DialogResult.Yes)
            {
                // The returned task is not awaited, so the handler returns while the workspace is
                // still closing.
                MobileWorkspace.Close(true).ConfigureAwait(false);
            }
            else
            {
                NFCManager.ProjectChanged += NfcService_ProjectChanged;
                return;
            }
        }

        #endregion
    }
}
