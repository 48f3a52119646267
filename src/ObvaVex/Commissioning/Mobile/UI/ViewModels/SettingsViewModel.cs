using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.Services;
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using ObvaVex.Components.Commands;
using ObvaVex.Components.Services;
using ObvaVex.Utils;
using System;
using System.Linq;
using System.Windows.Input;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    /// <summary>
    /// Settings page of the app: opens the log settings, the language choice, the Welsalia login and the packets manager.
    /// </summary>
    public class SettingsViewModel : BaseMobileNavigableViewModel
    {
        private ICommand openLogSettings;
        private ICommand selectLanguage;
        private ICommand openWelsalia;
        private ICommand openPacketsManager;

        public ICommand OpenLogSettings => openLogSettings ?? (openLogSettings = new DelegateCommand(() => Open<LogSettingsViewModel>()));

        public ICommand OpenWelsalia => openWelsalia ?? (openWelsalia = new DelegateCommand(() => Open<WelsaliaViewModel>()));

        public ICommand OpenPacketsManager => openPacketsManager ?? (openPacketsManager = new DelegateCommand(() => Open<PacketsManagerViewModel>()));

        /// <summary>
        /// Gets the command that asks the language among the managed ones and sets it.
        /// </summary>
        public ICommand SelectLanguage => selectLanguage ?? (selectLanguage = new DelegateCommand(() => TaskUtils.DoAction(ExecuteSelectLanguage, nameof(SelectLanguage))));

        public SettingsViewModel()
        {
            PageTitle = ApplicaStrings.Settings;
        }

        private static void Open<TViewModel>() where TViewModel : BaseMobileNavigableViewModel
        {
            var viewModel = IoC.Instance.Resolve<TViewModel>();
            viewModel.ShowInChildPage = true;
            viewModel.Appear();
        }

        private void ExecuteSelectLanguage()
        {
            var names = LanguageService.ManagedLanguagesValues;
            var name = DialogService.SelectInput(new DialogInputSettings(ApplicaStrings.Settings, null, names))?.FirstOrDefault();
            int index = Array.IndexOf(names, name);
            if (index >= 0)
                LanguageService.SetLanguage(LanguageService.ManagedLanguagesKeys[index]);
        }
    }
}
