using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using ObvaVex.Utils;
using System;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    public class ChangeDeviceViewModel : BaseMobileNavigableViewModel
    {
        /// <summary>
        /// Obtiene el viewmodel encargado de cambiar el dispositivo remoto de CloudService
        /// </summary>
        public RemotePlantsViewModel RemotePlantsViewModel { get; } = new RemotePlantsViewModel();

        /// <summary>
        /// Crea una nueva instancia de la clase <see cref="ChangeDeviceViewModel"/>.
        /// </summary>
        public ChangeDeviceViewModel()
        {
            // Changing the remote device once one is chosen; the first connection lists the plants and devices
            RemotePlantsViewModel.Init(isChanging: !string.IsNullOrWhiteSpace(RemotePlantsViewModel.PlantName), isAsync: true);
        }

        /// <summary>
        /// Realiza las acciones necesarias al realizar la inicializacion
        /// </summary>
        public void OnInizialize()
        {
            MobileWorkspace.LoadCompleted += MobileWorkspaceRemote_LoadCompleted;
        }

        /// <summary>
        /// Realiza las acciones necesarias al realizar la liberación.
        /// </summary>
        public override void Release()
        {
            MobileWorkspace.LoadCompleted -= MobileWorkspaceRemote_LoadCompleted;

            base.Release();
        }

        /// <summary>
        /// Navega entre pantallas manteniendo un historial
        /// </summary>
        public void ShowNext()
        {
            MasterPageViewModel.HomeViewModelFactory()?.Appear();
        }

        private void MobileWorkspaceRemote_LoadCompleted(object sender, EventArgs e)
        {
            MobileWorkspace.MenuSubTitle = RemotePlantsViewModel.RemoteDeviceName;

            TaskUtils.DoAction(ShowNext, nameof(MobileWorkspaceRemote_LoadCompleted));
        }
    }
}
