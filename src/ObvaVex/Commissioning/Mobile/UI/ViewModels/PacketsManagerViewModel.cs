  /*
   * Lists the locally installed product packages for the packets manager screen and offers
   * per-package download or update and delete actions. InitList walks every locally managed
   * workspace path and wraps each one in a PackageAdapter inside its own ManifestPackageAdapter.
   * It marks the package whose manifest matches the loaded workspace as connected. When a
   * connection is reported, it flags packages that have a newer content version and records that
   * version in the registry. InitListAsync runs the load behind a loading overlay, Refresh runs it
   * while toggling IsRefreshing, and Update and Delete call InitListAsync again after changing
   * files on disk.
   */
  using ObvaVex.Commissioning.DataModels;
using ObvaVex.Commissioning.Mobile.ViewModels.DataModel;
using ObvaVex.Commissioning.Mobile.ViewModels.BaseClasses;
using ObvaVex.Commissioning.Mobile.Resources;
using ObvaVex.Components.Commands;
using ObvaVex.Components.Services;
using ObvaVex.Utils;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using ObvaVex.Commissioning.Services;
using System.IO;

namespace ObvaVex.Commissioning.Mobile.UI.ViewModels
{
    /// <summary>
    /// ViewModel for PacketsManagerView
    /// </summary>
    public class PacketsManagerViewModel : BaseMobileNavigableViewModel
    {
        #region Public Attributes & Properties

        /// <summary>
        /// Refresh Command
        /// </summary>
        public ICommand Refresh => refreshCommand ?? (refreshCommand =
            new DelegateCommand(ExecuteRefresh));

        /// <summary>
        /// Gets the Registry service.
        /// </summary>
        protected IRegistryService RegistryService =>
            registryService ?? (registryService = ObvaVex.IoC.Instance.Resolve<IRegistryService>());

        /// <summary>
        /// List of Projects
        /// </summary>
        public ObservableCollection<ManifestPackageAdapter> PackageList
        {
            get
            {
                // Created lazily so bindings get an empty collection, not null, before the first
                // load completes.
                return packageList ?? (packageList = new ObservableCollection<ManifestPackageAdapter>());
            }
            private set
            {
                // InitList publishes a new collection through this setter instead of mutating the
                // old one, so the change notification here is what refreshes bound views.
                SetProperty(ref packageList, value, nameof(PackageList));
            }
        }

        /// <summary>
        /// Is Refreshing
        /// </summary>
        public bool IsRefreshing
        {
            get { return isRefreshing; }
            set { SetProperty(ref isRefreshing, value, nameof(IsRefreshing)); }
        }

        #endregion


        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        public PacketsManagerViewModel()
        {
            this.PageTitle = ApplicaStrings.PacketsManager;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the project list
        /// </summary>
        public void InitListAsync()
        {
            LoadingOperation operation = new LoadingOperation(ApplicaStrings.PleaseWait, ApplicaStrings.Updating);
            LoadingService.ExecuteOperationAsync(
                operation,
                () =>
                    {
                        // InitList catches its own exceptions and reports them as a warning, so
                        // the loading operation ends either way.
                        InitList();
                    });
        }
        #endregion


        #region Private Methods

        /// <summary>
        /// Load the project list
        /// </summary>
        private void InitList()
        {
            bool isConnectionAvailable;
            List<ManifestPackageAdapter> packageAdapterList = new List<ManifestPackageAdapter>();
            try
            {
                // Connectivity is checked once per load rather than per package; when it is false,
                // no update check runs and every UpdateAvailable keeps its default.
                isConnectionAvailable = PlatformService.IsConnected(5000);
                foreach (WorkspacePathsProvider provider in WorkspacePackageProvider.GetAllLocalManagedPaths())
                {
                    // IsConnected is true only when workspace data is loaded and this provider's
                    // manifest path equals the current workspace's; a null workspace Paths is
                    // compared as an empty string, which cannot match.
                    PackageAdapter localPackageAdapter = new PackageAdapter
                    {
                        OemID = provider.OemId,
                        ProjectGuid = provider.ProductId,
                        Version = provider.ProjectVersion,
                        MachineCode = provider.MachineCode,
                        PathProvider = provider,
                        IsConnected = MobileWorkspace.DataLoaded && (provider.ManifestFilePath.Equals(MobileWorkspace.Paths?.ManifestFilePath ?? string.Empty))
                    };

                    // Falls back to the package info file when the manifest file yields null; if
                    // both yield null, the identity fields below become null through the
                    // null-conditional reads.
                    ProductManifest manifest = ProductManifest.Load(provider.ManifestFilePath) ?? ProductManifest.Load(provider.PackageInfoFilePath);
                    ManifestPackageAdapter manifestPackageAdapter = new ManifestPackageAdapter
                    {
                        OemID = manifest?.OemID,
                        ProjectGuid = manifest?.ProjectID,
                        Version = manifest?.ProjectVersion,
                        MachineCode = manifest?.MachineCode,
                        GetMenuActions = GetMenuActions
                    };
                    manifestPackageAdapter.PackageAdapterList.Add(localPackageAdapter);
                    // Each ManifestPackageAdapter holds a single PackageAdapter at this point, so
                    // this copies that element's flag; the Any form also works for lists with more
                    // entries.
                    manifestPackageAdapter.IsConnected = manifestPackageAdapter.PackageAdapterList.Any(packageElement => packageElement.IsConnected);

                    if (isConnectionAvailable)
                    {
                        manifestPackageAdapter.PackageAdapterList.ForEach(packageElement =>
                        {
                            if (WorkspacePackageProvider.UpdateAvailable(
                                packageElement.PathProvider,
                                out int version,
                                MobileWorkspace.GetEnvironment(),
                                MobileWorkspace.GetTenant(),
                                MobileWorkspace.GetToken()))
                            {
                                packageElement.UpdateAvailable = true;
                                // The newer version is stored under a key built from the OEM id,
                                // product id and project version, so each installed version keeps
                                // its own record; the TrySetValue result is ignored.
                                RegistryService.TrySetValue(RegistryKeys.GetProductKey("ContentUpdateCheck", packageElement.PathProvider.OemId, packageElement.PathProvider.ProductId, packageElement.PathProvider.ProjectVersion), version);
                            }

                        });
                    }
                    packageAdapterList.Add(manifestPackageAdapter);
                }
            }
            catch (Exception e)
            {
                // The warning is not awaited, and the finally block still publishes whatever
                // packages were gathered before the failure.
                this.DialogService.ShowMessageAsync(new DialogMessageSettings(e.Message, DialogMessageType.Warning, DialogButton.OK), 2000);
            }
            finally
            {
                // Running in finally means a failure on, say, the third path still shows the first
                // two packages instead of leaving the previous list.
                this.PackageList = new ObservableCollection<ManifestPackageAdapter>(packageAdapterList);
            }
        }

        /// <summary>
        /// Executes the Refresh command
        /// </summary>
        private void ExecuteRefresh()
        {
            TaskUtils.DoAction(
                () =>
                {
                    IsRefreshing = true;
                    try
                    {
                        InitList();
                    }
                    finally
                    {
                        // Resetting in finally keeps the refresh indicator from staying on if
                        // InitList throws.
                        IsRefreshing = false;
                    }
                },
                nameof(ExecuteRefresh));
        }

        private Dictionary<string, Action<ManifestPackageAdapter>> GetMenuActions(ManifestPackageAdapter packageAdapter)
        {
            Dictionary<string, Action<ManifestPackageAdapter>> result = new Dictionary<string, Action<ManifestPackageAdapter>>();
            // The package in use by the loaded workspace gets no actions, so it cannot be updated
            // or deleted from this screen.
            if (packageAdapter.IsConnected)
            {
                return result;
            }

            if (packageAdapter.IsUpdateAvailable)
            {
                // Both labels run Update; Download is shown only when Revision is null.
                result.Add(packageAdapter.Revision == null ? ObvaVex.Components.Resources.ComponentsStrings.Download : ApplicaStrings.Update, Update);
            }

            // Delete is offered for every package that is not connected, whether or not an update
            // exists.
            result.Add(ApplicaStrings.Delete, Delete);

            return result;
        }

        private void Delete(ManifestPackageAdapter packageAdapter)
        {
            TaskUtils.DoAction(
               () =>
               {
                   // Blocking confirmation; only an Ok answer deletes anything.
                   if (this.DialogService.ShowMessage(new DialogMessageSettings(ApplicaStrings.DeleteConfirmation, DialogMessageType.Warning, DialogButton.OkCancel)) == DialogResult.Ok)
                   {
                       packageAdapter.PackageAdapterList.ForEach(provider =>
                       {
                           if (Directory.Exists(provider.PathProvider.VersionFolder))
                           {
                               Directory.Delete(provider.PathProvider.VersionFolder, true);
                           }
                           // Also removes files in the product folder whose path without extension
                           // equals the version folder, e.g. a file named like the folder plus any
                           // extension.
                           Directory.GetFiles(provider.PathProvider.ProductPath).Where(file => Path.ChangeExtension(file, null) == provider.PathProvider.VersionFolder)
                           .ForEach(file =>
                           {
                               File.Delete(file);
                           });

                           if (this.PackageList.Contains(packageAdapter))
                           {
                               // The bound collection is changed on the UI thread, while the file
                               // work above stays on the calling thread.
                               DispatcherService.ExecuteOnUiThreadAsync(() =>
                               {
                                   this.PackageList.Remove(packageAdapter);
                               });
                           }
                       });
                       // The list is then rebuilt from disk, replacing the collection that was
                       // just edited.
                       this.InitListAsync();
                   }
               },
               nameof(Delete));
        }

        private void Update(ManifestPackageAdapter packageAdapter)
        {
            // The overlay says Update if any package already has a manifest path, otherwise
            // Download.
            LoadingOperation operation = new LoadingOperation(ApplicaStrings.PleaseWait, packageAdapter.PackageAdapterList.Any(package => package.PathProvider.ManifestFilePath != null) ? ApplicaStrings.Update : ObvaVex.Components.Resources.ComponentsStrings.Download);
            LoadingService.ExecuteOperationAsync(
                operation,
                () =>
                {
                    packageAdapter.PackageAdapterList.ForEach(provider =>
                    {
                        // Each package is ensured in turn with the same loading operation and the
                        // workspace's device idiom, category, language, environment, tenant and
                        // token settings.
                        WorkspacePackageProvider.EnsureWorkspacePackage(provider.PathProvider, operation, true,
                        MobileWorkspace.GetDeviceIdiom(),
                        MobileWorkspace.GetCategoryTargetToDownload(),
                        MobileWorkspace.GetCategoriesToDownload(),
                        MobileWorkspace.GetLanguagesToDownload(),
                        MobileWorkspace.GetEnvironment(),
                        MobileWorkspace.GetTenant(),
                        MobileWorkspace.GetToken());
                    });
                    // Reloading rebuilds the list from disk, including the update flags.
                    this.InitListAsync();
                });
        }

        #endregion
        #region Private attributes
        /// <summary>
        /// Created on first access to Refresh and reused afterwards.
        /// </summary>
        private DelegateCommand refreshCommand;
        /// <summary>
        /// Resolved from the IoC container on first use of RegistryService and cached here.
        /// </summary>
        private IRegistryService registryService;

        private ObservableCollection<ManifestPackageAdapter> packageList;

        private bool isRefreshing;
        #endregion
    }
}
