/*
 * Gates the move to the home screen behind an acceptance flag: the Accept command is enabled only
 * while IsAccepted is true, and running it records the accepted agreement version in the registry
 * service before opening the home view.
 */
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using ObvaVex.Components.Commands;
using ObvaVex.Components.Services;
using System.Windows.Input;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    public class DisclaimerViewModel : BaseMobileNavigableViewModel
    {
        private readonly IRegistryService registryService = IoC.Instance.Resolve<IRegistryService>();


        private bool isAccepted;
        public bool IsAccepted
        {
            get => isAccepted;
            // SetProperty returns true only on a real change, so the command re-queries its
            // enabled state only when the flag actually flips.
            set { if (SetProperty(ref isAccepted, value)) ((GalaSoft.MvvmLight.Command.RelayCommand)acceptCommand).RaiseCanExecuteChanged(); }
        }

        readonly DelegateCommand acceptCommand;

        public ICommand Accept => acceptCommand;

        
        public DisclaimerViewModel()
        {
            acceptCommand = new DelegateCommand(ExecuteContinue, AcceptCommandCanExecute);
        }


        bool AcceptCommandCanExecute() => IsAccepted;

        public void ExecuteContinue()
        {
            registryService.TrySetValue("EulaVersion", 1);
            MasterPageViewModel.HomeViewModelFactory()?.Appear();
        }
    }
}
