using ObvaVex.Commissioning.BusinessModels;
using ObvaVex.Commissioning.Mobile.NFC;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using ObvaVex.Commissioning.Services;
using ObvaVex.Commissioning.ViewModels;
using ObvaVex.Components.Commands;
using ObvaVex.Components.Services;
using ObvaVex.Targeting;
using ObvaVex.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    /// <summary>
    /// ViewModel que representa la vista de la lista de parámetros modificados.
    /// </summary>
    public class ChangesListViewModel : BaseMobileNavigableViewModel
    {
        private List<ChangeAdapter> changes;
        private Configuration currentConfiguration;
        private BaseNFCManager baseNFCManager;
        private CommunicationStatusService communicationStatus;
        private ConversionService conversionService;
        private ICommand writeNfcCommand;
        private ICommand revertCommand;

        /// <summary>
        /// Parámetros modificados.
        /// </summary>
        public List<ChangeAdapter> Changes
        {
            get { return changes ?? (changes = new List<ChangeAdapter>()); }
        }

        /// <summary>
        /// Obtiene o establece la configuración que se está visualizando.
        /// </summary>
        public Configuration CurrentConfiguration
        {
            get { return currentConfiguration; }
            set
            {
                currentConfiguration = value;

                UpdateChanges(value?.Parameters);
            }
        }

        /// <summary>
        /// Obtiene el administrador de NFC
        /// </summary>
        public BaseNFCManager BaseNFCManager
        {
            get { return baseNFCManager ?? (baseNFCManager = IoC.Instance.Resolve<BaseNFCManager>()); }
        }

        /// <summary>
        /// Servicio que indica el estado de comunicación.
        /// </summary>
        protected CommunicationStatusService CommunicationStatus
        {
            get { return communicationStatus ?? (communicationStatus = IoC.Instance.Resolve<CommunicationStatusService>()); }
        }

        /// <summary>
        /// Servicio para realizar conversiones de parámetros.
        /// </summary>
        private ConversionService ConversionService
        {
            get { return conversionService ?? (conversionService = IoC.Instance.Resolve<ConversionService>()); }
        }

        /// <summary>
        /// Comando para aplicar la configuración mostrada a través de NFC.
        /// </summary>
        public ICommand WriteNfc
        {
            get { return writeNfcCommand ?? (writeNfcCommand = new DelegateCommand(ExecuteWriteNfc)); }
        }

        /// <summary>
        /// Comando para desprogramar los cambios introducidos.
        /// </summary>
        public ICommand Revert
        {
            get { return revertCommand ?? (revertCommand = new DelegateCommand(ExecuteRevert)); }
        }

        /// <summary>
        /// Inicializa una nueva instancia de la clase <see cref="ChangesListViewModel"/>.
        /// </summary>
        public ChangesListViewModel()
        {
            UpdateChanges(MobileWorkspace.ActiveProfile.Parameters);

            PageTitle = ApplicaStrings.Changes;
        }

        /// <summary>
        /// Muestra un dialogo para cambiar los parámetros de la configuración seleccionada por un dispositivo NFC próximo.
        /// </summary>
        private void ExecuteWriteNfc()
        {
            TaskUtils.DoAction(() =>
            {
                if (CurrentConfiguration != null)
                {
                    bool result = true;

                    LoadingOperation operation = new LoadingOperation(ApplicaStrings.PleaseWait, string.Format(ApplicaStrings.ApplyingConfiguration, ObvaVex.Commissioning.Resources.CommissioningStrings.Configuration.ToLower()), 0, -1);
                    operation.Cancelable = false;
                    operation.Indeterminate = true;

                    LoadingService.ExecuteOperation(operation, async () =>
                    {
                        (result, _) = await MobileWorkspace.RetrieveWorkspace(operation, CurrentConfiguration);

                        if (result)
                        {
                            CommunicationStatus.UpdateStatus(string.Format(ApplicaStrings.NfcStatusLoadConfiguration, CurrentConfiguration.Name));
                        }
                    });

                    if (result)
                    {
                        //Solo vale para Bluetooth.
                        if (!MobileWorkspace.IsConnectionAlive)
                        {
                            NfcPopupViewModel viewModel = IoC.Instance.Resolve<NfcPopupViewModel>();
                            viewModel.Title = ApplicaStrings.ApproachNFCToWrite;
                            viewModel.NfcRequest = NfcRequest.Write;
                            EventHandler operationCompleted = null;
                            operationCompleted = (sender, e) =>
                            {
                                IoC.Instance.Resolve<IMobileNavigator>().GoBackAsync();
                                IoC.Instance.Resolve<IMobileNavigator>().GoBackAsync();

                                viewModel.OperationCompleted -= operationCompleted;
                            };
                            viewModel.OperationCompleted += operationCompleted;

                            viewModel.Appear();
                        }
                        else
                        {
                            IoC.Instance.Resolve<IMobileNavigator>().GoBackAsync();
                            IoC.Instance.Resolve<IMobileNavigator>().GoBackAsync();
                        }
                    }
                }

                if (CurrentConfiguration == null)
                {
                    Disappear();

                    //Solo vale para Bluetooth.
                    if (!MobileWorkspace.IsConnectionAlive)
                    {
                        NfcPopupViewModel viewModel = IoC.Instance.Resolve<NfcPopupViewModel>();
                        viewModel.Title = ApplicaStrings.ApproachNFCToWrite;
                        viewModel.NfcRequest = NfcRequest.Write;
                        viewModel.Appear();
                    }
                }
            }, nameof(ExecuteWriteNfc));
        }

        /// <summary>
        /// Desprograma los cambios realizados en los parámetros de la lista.
        /// </summary>
        private void ExecuteRevert()
        {
            //sustituimos los valores modificados por los valores guardados en la base de datos.
            foreach (Parameter param in MobileWorkspace.ActiveProfile.Parameters.Select(param => param.Parameter).Where(param => param != null && param.IsModified))
            {
                param.ValueUnion = param.SavedValue;
                // una escritura en cola (NFC) vuelve a tener el valor leído
                if (param.Watch != null && param.Watch.QueuesWrite)
                    param.UpdateWatchValue();
                param.IsModified = false;
            }

            // se vuelve a mostrar la vista
            if (CurrentConfiguration != null)
            {
                IoC.Instance.Resolve<IMobileNavigator>().GoBackAsync();
                IoC.Instance.Resolve<IMobileNavigator>().GoBackAsync();
            }
            else
            {
                Disappear();
            }
        }

        /// <summary>
        /// Clase para mostrar en la vista del ChangesListViewModel.
        /// </summary>
        public class ChangeAdapter
        {
            /// <summary>
            /// Nombre del Parámetro
            /// </summary>
            public string Alias { get; private set; }

            /// <summary>
            /// Valor original del parámetro que ya ha sido remprogramado en el equipo.
            /// </summary>
            public string OldValue { get; private set; }

            /// <summary>
            /// Valor que se desea programar.
            /// </summary>
            public string NewValue { get; private set; }

            /// <summary>
            /// Crea una nueva instancia de la clase <see cref="ChangeAdapter"/>.
            /// </summary>
            public ChangeAdapter(string alias, string oldValue, string newValue)
            {
                Alias = alias;
                OldValue = oldValue;
                NewValue = newValue;
            }
        }

        /// <summary>
        /// Agrega los parámetros modificados a la lista.
        /// </summary>
        private void UpdateChanges(IEnumerable<LinkedParameter> parameters)
        {
            Changes.Clear();

            if (parameters != null)
            {
                ParameterAttributes[] ignoreList = new ParameterAttributes[] { ParameterAttributes.Write, ParameterAttributes.ReadOnly };

                var changedParameters = parameters.Select(profileParam => profileParam.Parameter).Where(param => param?.Watch != null && param.IsModified && //Solo parámetros Modificados.
                                                                                                              !param.Attributes.Any(attribute => ignoreList.Contains(attribute)) && //Si es Write o ReadOnly, no pertenecen a profile que estamos viendo
                                                                                                              !MobileWorkspace.ActiveProfile.Parameters.Any(profileParameter => profileParameter.Name.Equals(param.Name) && //Parámetro del WORKSPACE
                                                                                                                                                                     profileParameter.Attributes.Any(attribute => ignoreList.Contains(attribute)))); //No pertenece al perfil.

                foreach (var param in changedParameters)
                {
                    if (param.Attributes.Contains(ParameterAttributes.Option) || MobileWorkspace.ActiveProfile.Parameters.Any(profileParameter => profileParameter.Name.Equals(param.Name) && profileParameter.Attributes.Contains(ParameterAttributes.Option)))
                    {
                        if (param.UIVisibility.HasValue == false || param.UIVisibility.Value == true)
                        {
                            MultistateService multistate = IoC.Instance.Resolve<MultistateService>();
                            Changes.Add(new ChangeAdapter(param.Description ?? param.Name, multistate.GetEnumFromValue(param.Name, param.SavedUnionFormatted, param.DataKind), multistate.GetEnumFromValue(param.Name, param.UnionFormatted, param.DataKind)));
                        }
                    }
                    else
                        Changes.Add(new ChangeAdapter(param.Description ?? param.Name, param.SavedUnionFormatted, param.UnionFormatted));
                }
            }
        }
    }
}
