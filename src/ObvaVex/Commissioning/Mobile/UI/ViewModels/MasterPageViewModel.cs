/*
 * Builds the side-menu entries for the mobile app and holds static factory delegates that resolve
 * the view models those entries and other flows open. MasterPageItems rebuilds its list on every
 * read through SetMasterPageItems, which chooses entries from MobileWorkspace state and
 * ApplicationConstants feature flags. Each entry carries a ProduceTargetViewModel delegate that
 * runs only when SelectedPageItem is called, which then calls Appear on the result. The
 * constructor subscribes to workspace events so that loading, disconnecting and menu title changes
 * raise PropertyChanged, and bound views then re-read the list or titles. The static factories
 * have public setters, so other code can replace how each view model is resolved.
 */
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using ObvaVex.Commissioning.Mobile.ViewModels.DataModel;
using ObvaVex.Components.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    public class MasterPageViewModel : BaseMobileNavigableViewModel
    {
        #region Properties

        private readonly IRegistryService RegistryService = IoC.Instance.Resolve<IRegistryService>();

        /// <summary>
        /// Nothing is cached: each read returns a new list of newly built items, so a view sees the
        /// current workspace state only after it re-reads this property, which the PropertyChanged
        /// raised by the workspace event handlers prompts.
        /// </summary>
        public virtual IEnumerable<MasterPageItem> MasterPageItems
        {
            get
            {
                return SetMasterPageItems();
            }
        }

        /// <summary>
        /// A null menu title or subtitle from the workspace becomes an empty string, so bindings
        /// never receive null.
        /// </summary>
        public string Title
        {
            get
            {
                return MobileWorkspace.MenuTitle ?? string.Empty;
            }
        }

        public string Subtitle
        {
            get
            {
                return MobileWorkspace.MenuSubTitle ?? string.Empty;
            }
        }

        public string BackgroundImage { get; } = "gradient_background.png";

        /// <summary>
        /// Each item property returns a new MasterPageItem on every access. This one calls the
        /// static ConnectPageViewModelFactory, so replacing that delegate changes what the Connect
        /// entry opens.
        /// </summary>
        protected MasterPageItem ConnectPageItem
        {
            get
            {
                return new MasterPageItem()
                {
                    Title = ApplicaStrings.Connect,
                    IconSource = "ic_menu_connect.png",
                    IsEnabled = true,
                    ProduceTargetViewModel = ConnectPageViewModelFactory
                };
            }
        }

        protected MasterPageItem SettingsPageItem
        {
            get
            {
                return new MasterPageItem()
                {
                    Title = ApplicaStrings.Settings,
                    IconSource = "ic_menu_settings.png",
                    IsEnabled = true,
                    ProduceTargetViewModel = () =>
                    {
                        // The target view model is resolved only when the entry is selected, and
                        // ShowInChildPage is set to false on each resolution; ChangeDevicePageItem
                        // is the only entry that sets it to true.
                        var viewModel = IoC.Instance.Resolve<SettingsViewModel>();
                        viewModel.ShowInChildPage = false;
                        return viewModel;
                    }
                };
            }
        }

        protected MasterPageItem PacketsManagerPageItem
        {
            get
            {
                return new MasterPageItem()
                {
                    Title = ApplicaStrings.PacketsManager,
                    IconSource = "ic_menu_content.png",
                    IsEnabled = true,
                    ProduceTargetViewModel = () =>
                    {
                        var viewModel = IoC.Instance.Resolve<PacketsManagerViewModel>();
                        viewModel.ShowInChildPage = false;
                        return viewModel;
                    }
                };
            }
        }

        /// <summary>
        /// Uses the static DynamicUIViewModelFactory, so a replacement assigned to that property
        /// also applies here.
        /// </summary>
        protected MasterPageItem DynamicPageItem
        {
            get
            {
                return new MasterPageItem()
                {
                    Title = ApplicaStrings.ConfigurationWizard,
                    IconSource = "ic_menu_home.png",
                    IsEnabled = true,
                    ProduceTargetViewModel = DynamicUIViewModelFactory
                };
            }
        }

        /// <summary>
        /// Uses the static ParametersListViewModelFactory, which resolves VariableListViewModel by
        /// default.
        /// </summary>
        protected MasterPageItem ParameterListPageItem
        {
            get
            {
                return new MasterPageItem()
                {
                    Title = ApplicaStrings.ParameterList,
                    IsEnabled = true,
                    IconSource = "ic_menu_list.png",
                    ProduceTargetViewModel = ParametersListViewModelFactory
                };
            }
        }

        protected MasterPageItem ConfigurationPageItem
        {
            get
            {
                return new MasterPageItem()
                {
                    Title = ApplicaStrings.Configurations,
                    IsEnabled = true,
                    IconSource = "ic_menu_configuration.png",
                    ProduceTargetViewModel = () =>
                    {
                        var viewModel = IoC.Instance.Resolve<ConfigurationsListViewModel>();
                        viewModel.ShowInChildPage = false;
                        return viewModel;
                    }
                };
            }
        }

        protected MasterPageItem ShareConfigurationPageItem
        {
            get
            {
                return new MasterPageItem()
                {
                    Title = ApplicaStrings.Share,
                    IsEnabled = true,
                    IconSource = "ic_menu_share.png",
                    ProduceTargetViewModel = () =>
                    {
                        var viewModel = IoC.Instance.Resolve<ShareConfigurationViewModel>();
                        viewModel.ShowInChildPage = false;
                        return viewModel;
                    }
                };
            }
        }

        protected MasterPageItem AlarmsPageItem
        {
            get
            {
                return new MasterPageItem()
                {
                    Title = ApplicaStrings.Alarms,
                    IsEnabled = true,
                    IconSource = "ic_menu_bell.png",
                    ProduceTargetViewModel = () =>
                    {
                        var viewModel = IoC.Instance.Resolve<AlarmListViewModel>();
                        viewModel.ShowInChildPage = false;
                        return viewModel;
                    }
                };
            }
        }

        protected MasterPageItem LogsManagementPageItem
        {
            get
            {
                return new MasterPageItem()
                {
                    Title = ApplicaStrings.LogFeatureUnitData,
                    IsEnabled = true,
                    IconSource = "ic_menu_data.png",
                    ProduceTargetViewModel = () =>
                    {
                        var viewModel = IoC.Instance.Resolve<LogManagementViewModel>();
                        viewModel.ShowInChildPage = false;
                        return viewModel;
                    }
                };
            }
        }

        protected MasterPageItem ManualPageItem
        {
            get
            {
                return new MasterPageItem()
                {
                    Title = ApplicaStrings.Manuals,
                    IsEnabled = true,
                    IconSource = "ic_menu_documents.png",
                    ProduceTargetViewModel = () =>
                    {
                        var viewModel = IoC.Instance.Resolve<ManualsListViewModel>();
                        // Manuals is the only entry that also sets PageTitle on its target.
                        viewModel.PageTitle = ApplicaStrings.Manuals;
                        viewModel.ShowInChildPage = false;
                        return viewModel;
                    }
                };
            }
        }

        protected MasterPageItem InfoPageItem
        {
            get
            {
                return new MasterPageItem()
                {
                    Title = ApplicaStrings.Info,
                    IconSource = "ic_menu_info.png",
                    IsEnabled = true,
                    ProduceTargetViewModel = () =>
                    {
                        var viewModel = IoC.Instance.Resolve<InfoViewModel>();
                        viewModel.ShowInChildPage = false;
                        return viewModel;
                    }
                };
            }
        }

        protected MasterPageItem DisconnectPageItem
        {
            get
            {
                return new MasterPageItem()
                {
                    Title = ApplicaStrings.Disconnect,
                    IconSource = "ic_menu_disconnect.png",
                    IsEnabled = true,
                    ProduceTargetViewModel = () => IoC.Instance.Resolve<LogoutViewModel>()
                };
            }
        }

        /// <summary>
        /// Same title and icon as DisconnectPageItem, but it opens ChangeDeviceViewModel with
        /// ShowInChildPage set to true. SetMasterPageItems uses this entry for remote connections
        /// and DisconnectPageItem for all other connection types.
        /// </summary>
        protected MasterPageItem ChangeDevicePageItem
        {
            get
            {
                return new MasterPageItem()
                {
                    Title = ApplicaStrings.Disconnect,
                    IconSource = "ic_menu_disconnect.png",

                    IsEnabled = true,
                    ProduceTargetViewModel = () =>
                    {
                        var viewModel = IoC.Instance.Resolve<ChangeDeviceViewModel>();
                        viewModel.ShowInChildPage = true;
                        return viewModel;
                    }
                };
            }
        }
        #endregion

        #region Constructor-Destructor

        /// <summary>
        /// Without these subscriptions the menu would keep showing the entries and titles from
        /// before a connect, disconnect or title change.
        /// </summary>
        public MasterPageViewModel()
        {
            MobileWorkspace.LoadCompleted += MobileWorkspace_LoadCompleted;
            MobileWorkspace.Disconnected += MobileWorkspace_Disconnected;
            MobileWorkspace.MenuTitleChanged += MobileWorkspace_TitleChanged;
            MobileWorkspace.MenuSubTitleChanged += MobileWorkspace_SubTitleChanged;
        }

        /// <summary>
        /// Detaches the same four handlers when the instance is finalized.
        /// </summary>
        ~MasterPageViewModel()
        {
            MobileWorkspace.LoadCompleted -= MobileWorkspace_LoadCompleted;
            MobileWorkspace.Disconnected -= MobileWorkspace_Disconnected;
            MobileWorkspace.MenuTitleChanged -= MobileWorkspace_TitleChanged;
            MobileWorkspace.MenuSubTitleChanged -= MobileWorkspace_SubTitleChanged;
        }
        #endregion

        #region Public-Methods
        /// <summary>
        /// Despite its name, this only builds and returns a list; it stores nothing. Entries are
        /// added in a fixed order. Example: data loaded, local connection, dynamic UI available,
        /// ParametersSupport on, all other checks false gives Disconnect, Configuration Wizard,
        /// Parameter list, Packets manager, Settings, Info. With no data loaded and ShareSupport
        /// on, it gives Connect, Share, Packets manager, Settings, Info.
        /// </summary>
        protected IEnumerable<MasterPageItem> SetMasterPageItems()
        {
            var masterPageItems = new List<MasterPageItem>();

            if (MobileWorkspace.DataLoaded)
            {
                if (MobileWorkspace.ConnectionType == ConnectionType.remote)
                {
                    masterPageItems.Add(ChangeDevicePageItem);
                }
                else
                {
                    masterPageItems.Add(DisconnectPageItem);
                }

                if(MobileWorkspace.IsDynamicUIAvailable)
                {
                    masterPageItems.Add(DynamicPageItem);
                }

                if (ApplicationConstants.ParametersSupport)
                    masterPageItems.Add(ParameterListPageItem);

                if (ApplicationConstants.AlarmsSupport)
                {
                    // Alarms is shown when any one of three conditions holds: the workspace has
                    // alarms and the active profile has a watched parameter carrying the Alarm,
                    // PleaseWatch or UMALWatch attribute; there are legacy alarm names; or a
                    // workspace parameter with the MegolinkAlarms attribute has a Watch. When
                    // Alarms or LegacyAlarmsName is null, the lifted comparison "?.Count > 0" is
                    // false, so a null collection never shows the entry.
                    if ((MobileWorkspace.Workspace.Alarms?.Count > 0 &&
                        MobileWorkspace.ActiveProfile.Parameters.Any(p => (p.HasAttribute(ObvaVex.Targeting.ParameterAttributes.Alarm) ||
                                                                     p.HasAttribute(ObvaVex.Targeting.ParameterAttributes.PleaseWatch) ||
                                                                     p.HasAttribute(ObvaVex.Targeting.ParameterAttributes.UMALWatch)) && p.Watch != null)) ||
                        MobileWorkspace.LegacyAlarmsName?.Count > 0 ||
                        MobileWorkspace.Workspace.Parameters.Any(p => p.HasAttribute(ObvaVex.Targeting.ParameterAttributes.MegolinkAlarms) && p.Watch != null))
                    {
                        masterPageItems.Add(AlarmsPageItem);
                    }
                }

                if (MobileWorkspace.ShouldShowDataForCurrentDevice())
                    masterPageItems.Add(LogsManagementPageItem);

                if (ApplicationConstants.ConfigurationsSupport)
                {
                    // Configurations needs the feature flag and either configuration or clone
                    // availability.
                    if (MobileWorkspace.IsConfigurationAvailable || MobileWorkspace.IsCloneAvailable)
                        masterPageItems.Add(ConfigurationPageItem);
                }

                if (MobileWorkspace.IsManualAvailable)
                    masterPageItems.Add(ManualPageItem);

            }
            else
            {
                masterPageItems.Add(ConnectPageItem);

                if(ApplicationConstants.ShareSupport)
                {
                    masterPageItems.Add(ShareConfigurationPageItem);
                }
            }

            // These three entries are added in both branches and always come last.
            masterPageItems.Add(PacketsManagerPageItem);
            masterPageItems.Add(SettingsPageItem);
            masterPageItems.Add(InfoPageItem);


            return masterPageItems;
        }

        /// <summary>
        /// A null item, a null delegate or a delegate that returns null makes this call do nothing.
        /// Otherwise the delegate resolves a new target and Appear is called on it.
        /// </summary>
        public void SelectedPageItem(MasterPageItem masterPageItem)
        {
            var viewModel = masterPageItem?.ProduceTargetViewModel?.Invoke();
            viewModel?.Appear();
        }

        #endregion

        #region Private-Methods
        /// <summary>
        /// Load completion and disconnection both only notify that the list changed. The next read
        /// rebuilds it from the new DataLoaded and connection state.
        /// </summary>
        private void MobileWorkspace_LoadCompleted(object sender, EventArgs e)
        {
            this.OnPropertyChanged(nameof(MasterPageItems));
        }

        private void MobileWorkspace_Disconnected(object sender, EventArgs e)
        {
            this.OnPropertyChanged(nameof(MasterPageItems));
        }

        /// <summary>
        /// The new title passed in is ignored because Title reads it from MobileWorkspace.
        /// </summary>
        private void MobileWorkspace_TitleChanged(object sender, string e)
        {
            this.OnPropertyChanged(nameof(Title));
        }

        private void MobileWorkspace_SubTitleChanged(object sender, string e)
        {
            this.OnPropertyChanged(nameof(Subtitle));
        }

        #endregion

        #region Global-Context
        /// <summary>
        /// Function used to provide the closest viewmodel for core option
        /// </summary>
        public static System.Func<Type> GetHomeViewModelType { get; set; } = () =>
        {
            var mobileWorkspace = IoC.Instance.Resolve<Commissioning.ViewModels.WorkspaceDesignerViewModel>();

            if (mobileWorkspace.ActiveProfile == null || mobileWorkspace.ActiveProfile == Commissioning.ViewModels.WorkspaceManagerViewModel.NoProfile)
                return typeof(ConnectionViewModel);
            else
            {
                if (mobileWorkspace.IsDynamicUIAvailable)
                    return typeof(UI.ViewModels.DynamicUIViewModel);
                else
                    return typeof(UI.ViewModels.VariableListViewModel);
            }
        };

        /// <summary>
        /// Resolves the viewmodel instance for first configuration
        /// </summary>
        public static System.Func<ConnectionViewModel> ConnectionViewModelFactory { get; set; } = () =>
        {
            var viewModel = IoC.Instance.Resolve<ConnectionViewModel>();
            viewModel.ShowInChildPage = false;
            return viewModel;
        };

        /// <summary>
        /// Resolves the viewmodel instance for core option
        /// </summary>
        public static System.Func<BaseMobileNavigableViewModel> HomeViewModelFactory { get; set; } = () =>
        {
            // Resolves by the runtime type from GetHomeViewModelType, so replacing that delegate
            // also changes which home page this factory returns.
            var homeViewModel = IoC.Instance.Resolve<BaseMobileNavigableViewModel>(GetHomeViewModelType());
            homeViewModel.ShowInChildPage = false;
            return homeViewModel;
        };

        /// <summary>
        /// Resolves the viewmodel instance for pair option from commissioning master page
        /// </summary>
        public static System.Func<ConnectionViewModel> ConnectPageViewModelFactory { get; set; } = () =>
        {
            var viewModel = IoC.Instance.Resolve<ConnectionViewModel>();
            viewModel.ShowInChildPage = false;
            return viewModel;
        };

        /// <summary>
        /// Resolves the viewmodel instance for DynamicUI option
        /// </summary>
        public static System.Func<DynamicUIViewModel> DynamicUIViewModelFactory { get; set; } = () =>
        {
            var viewModel = IoC.Instance.Resolve<DynamicUIViewModel>();
            viewModel.ShowInChildPage = false;
            return viewModel;
        };

        /// <summary>
        /// Resolves the viewmodel instance for parameters option
        /// </summary>
        public static System.Func<VariableListViewModel> ParametersListViewModelFactory { get; set; } = () =>
        {
            var viewModel = IoC.Instance.Resolve<VariableListViewModel>();
            viewModel.ShowInChildPage = false;
            return viewModel;
        };

        /// <summary>
        /// Resolves the viewmodel instance for changes option
        /// </summary>
        public static System.Func<ChangesListViewModel> ChangesListViewModelFactory { get; set; } = () =>
        {
            return IoC.Instance.Resolve<ChangesListViewModel>();
        };

        /// <summary>
        /// Resolves the viewmodel instance for writing the modified parameters
        /// </summary>
        public static System.Func<BaseMobileNavigableViewModel> GetWriteParametersViewModel { get; set; } = () =>
        {
            var mobileWorkspace = IoC.Instance.Resolve<Commissioning.ViewModels.WorkspaceDesignerViewModel>();

            //Count the modified writable parameters of the active profile
            var numberOfParams = mobileWorkspace.ActiveProfile.Parameters
               .Select(param => param.Parameter)
               .Where(param => param != null &&
                            param.IsModified && !param.Attributes.Contains(ObvaVex.Targeting.ParameterAttributes.Alarm) && !param.Attributes.Contains(ObvaVex.Targeting.ParameterAttributes.PleaseWatch) &&
                            !param.Attributes.Contains(ObvaVex.Targeting.ParameterAttributes.UMALWatch) && !param.Attributes.Contains(ObvaVex.Targeting.ParameterAttributes.ArchiveData) &&
                            !param.Attributes.Contains(ObvaVex.Targeting.ParameterAttributes.Archive) && !param.Attributes.Contains(ObvaVex.Targeting.ParameterAttributes.ArchiveODE) &&
                            !param.Attributes.Contains(ObvaVex.Targeting.ParameterAttributes.CURVE) && !param.Attributes.Contains(ObvaVex.Targeting.ParameterAttributes.GDO) &&
                            !param.Attributes.Contains(ObvaVex.Targeting.ParameterAttributes.GDOs))
               .Count();

            //Create and return page
            if (numberOfParams > 0)
            {
                // The second count uses different rules. It checks modified parameters that have a
                // Watch and does not filter by attribute, and it must exceed one. Example: 3
                // modified writable parameters, 2 of them watched, returns the changes list. 1
                // modified writable parameter with 1 watched falls through to the NFC popup.
                if (mobileWorkspace.ActiveProfile.Parameters
                     .Where(param => param.Parameter != null && param.Parameter.IsModified && param.Watch != null).Count() > 1)
                {
                    return IoC.Instance.Resolve<ChangesListViewModel>();
                }
            }
            // Title is set before NfcRequest because assigning NfcRequest sends the write request
            // to NFCManager right away.
            var popupViewModel = IoC.Instance.Resolve<NfcPopupViewModel>();
            popupViewModel.Title = ApplicaStrings.ApproachNFCToWrite;
            popupViewModel.NfcRequest = NfcRequest.Write;
            return popupViewModel;
        };
        #endregion
    }
}
