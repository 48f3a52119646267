using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using ObvaVex.Commissioning.Mobile.ViewModels.DataModel;
using ObvaVex.Components.Commands;
using ObvaVex.Components.Services;
using ObvaVex.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    /// <summary>
    /// Lists the saved configurations of the loaded product; each can be applied to the device, deleted or shared.
    /// </summary>
    public class ConfigurationsListViewModel : BaseMobileNavigableViewModel
    {
        private List<ConfigurationListView_ElementAdapter> configurations;
        private ICommand apply;

        /// <summary>
        /// Gets the saved configurations.
        /// </summary>
        public List<ConfigurationListView_ElementAdapter> Configurations
        {
            get => configurations;
            private set => SetProperty(ref configurations, value);
        }

        /// <summary>
        /// Gets the command that applies the configuration given as parameter.
        /// </summary>
        public ICommand Apply => apply ?? (apply = new DelegateCommand<ConfigurationListView_ElementAdapter>(item => TaskUtils.DoAction(() => ExecuteApply(item), nameof(Apply))));

        public ConfigurationsListViewModel()
        {
            PageTitle = ApplicaStrings.Configurations;
        }

        public override void Initialize()
        {
            base.Initialize();
            Refresh();
        }

        /// <summary>
        /// Reads the configuration files again.
        /// </summary>
        public void Refresh()
        {
            Configurations = MobileWorkspace.GetAllConfigurations()
                .Select(path => (path, configuration: MobileWorkspace.LoadConfiguration(path)))
                .Where(entry => entry.configuration != null)
                .Select(entry => new ConfigurationListView_ElementAdapter(entry.path, entry.configuration, entry.configuration.Type)
                {
                    GetMenuActions = item => new Dictionary<string, Action<ConfigurationListView_ElementAdapter>>
                    {
                        { ApplicaStrings.Delete, ExecuteDelete },
                        { ApplicaStrings.Share, selected => TaskUtils.DoAction(() => IoC.Instance.Resolve<ShareConfigurationViewModel>().ExecuteShare(selected.Name, selected.Path).Wait(), nameof(ApplicaStrings.Share)) }
                    }
                })
                .ToList();
        }

        private void ExecuteApply(ConfigurationListView_ElementAdapter item)
        {
            if (item?.Configuration == null)
                return;

            var operation = new LoadingOperation(ApplicaStrings.PleaseWait, string.Format(ApplicaStrings.ApplyingConfiguration, item.Configuration.Name));
            bool applied = false;
            LoadingService.ExecuteOperation(operation, () => applied = MobileWorkspace.RetrieveWorkspace(operation, item.Configuration).Result.Item1);

            if (!applied)
                DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.Error, null, DialogMessageType.Error, DialogButton.OK));
        }

        private void ExecuteDelete(ConfigurationListView_ElementAdapter item)
        {
            if (DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.AreYouSure, null, DialogMessageType.Question, DialogButton.YesNo)) != DialogResult.Yes)
                return;

            MobileWorkspace.DeleteLocalConfiguration(item.Path);
            Refresh();
        }
    }
}
