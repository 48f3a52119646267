using System;
using System.ComponentModel;
using System.IO;
using ObvaVex.Commissioning.Mobile.NFC.Events;
using ObvaVex.Components.Commands;
using ObvaVex.Components.Services;
using ObvaVex.Utils;
using System.Windows.Input;using ObvaVex.Commissioning.ViewModels;using ObvaVex.Commissioning.Resources;using ObvaVex.Commissioning.CrossCutting;using ObvaVex.Commissioning.Services.ImportExport;using ObvaVex.Targeting.Core;using ObvaVex.Commissioning.Services.Layouts;using GDS.XLSX.Entities;using GDS.XLSX;using ObvaVex.Commissioning.Business.Service;
using ObvaVex.Mobile.Core;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.UI.ViewModels;
using ObvaVex.Commissioning.Mobile.UI.Views;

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

        private void ExecuteCreateConfiguration()
        {
            TaskUtils.DoAction(() =>
            {
                if (!MobileWorkspace.FirstMonitoringCompleted)
                {
                    DialogService.ShowMessage(config => {
                        config.Message = ApplicaStrings.InitializingParameters;
                        config.MessageType = DialogMessageType.Wait;
                        config.Button = DialogButton.OK;
                    });
                    return;
                }
                string configName = DialogService.RequestInput(config => {
                    var defaultName = IoC.Instance.Resolve<WorkspaceDesignerViewModel>().GenerateDefaultConfigurationName();
                    config.DefaultValue = defaultName;
                    config.IsTextSelected = true;
                    config.Title = string.Format(ApplicaStrings.InsertConfigurationName, CommissioningStrings.Configuration.ToLower());
                    config.Description = string.Format(ApplicaStrings.SaveConfiguration, CommissioningStrings.Configuration.ToLower());
                    config.InputType = DialogInputType.Text;
                    config.TextFieldLabel = ApplicaStrings.Name;
                });
                if (!string.IsNullOrWhiteSpace(configName))
                {
                    if(configName != Path.GetFileNameWithoutExtension(configName) || string.IsNullOrWhiteSpace(configName))
                    {
                        DialogService.ShowMessageAsync(config =>
                        {
                            config.Message = string.Format(ApplicaStrings.InvalidConfigurationName, CommissioningStrings.Configuration.ToLower());
                            config.MessageType = DialogMessageType.Validation;
                            config.Button = DialogButton.OK;
                        }, 2000);
                        return;
                    }
                    MobileWorkspace.SaveCloudConfigurationRequest(configName);
                }
            });
           
        }

        private void NfcService_ProjectChanged(object sender, NFCHeaderEventArg e)
        {
            NFCManager.ProjectChanged -= NfcService_ProjectChanged;
            if (DialogService.ShowMessage(cfg =>
            {
                cfg.MessageType = DialogMessageType.Wait;
                cfg.Button = DialogButton.OK;
                cfg.Message = ApplicaStrings.ProjectChanged;
            }) == DialogResult.Yes)
            {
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
