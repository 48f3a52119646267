using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using ObvaVex.Commissioning.DataModels;
using ObvaVex.Commissioning.Resources;
using ObvaVex.Components.Commands;
using ObvaVex.Components.Input;
using ObvaVex.Components.Resources;
using ObvaVex.Components.Services;
using ObvaVex.Components.ViewModels;
using ObvaVex.Utils;

namespace ObvaVex.Commissioning.ViewModels
{
    /// <summary>
    /// Provides a base implementation for the application's main ViewModel.
    /// </summary>
    public class BaseCommissioningViewModel : BaseNavigableViewModel
    {
        #region Attributes

        private bool isClosed;
        private bool isMenuOpen;

        #endregion

        #region Properties

        /// <summary>
        /// The status bar view model.
        /// </summary>
        public StatusBarViewModel StatusBar { get; }

        /// <summary>
        /// The targets view model.
        /// </summary>
        public TargetsViewModel Targets { get; }

        /// <summary>
        /// If the menu is open or closed.
        /// </summary>
        public bool IsMenuOpen
        {
            get => isMenuOpen;
            set => SetProperty(ref isMenuOpen, value);
        }

        /// <summary>
        /// The product name
        /// </summary>
        public string ProductName => "PRIBERO " + PlatformService.AssemblyName + " v" + PlatformService.AssemblyVersion;

        /// <summary>
        /// The workspace manager view model.
        /// </summary>
        public WorkspaceManagerViewModel WorkspaceManager { get; }

        #endregion

        #region Commands

        private ICommand cmdClose;
        /// <summary>
        /// Exits the application.
        /// </summary>
        public ICommand CmdClose => cmdClose ??
            (cmdClose = new DelegateCommand(Close));

        private ICommand cmdClosing;
        /// <summary>
        /// Closes the application.
        /// </summary>
        public ICommand CmdClosing => cmdClosing ??
            (cmdClosing = new DelegateCommand<CancelEventArgs>(Closing));

        private ICommand cmdInitialize;
        /// <summary>
        /// Initializes the application.
        /// </summary>
        public ICommand CmdInitialize => cmdInitialize ??
            (cmdInitialize = new DelegateCommand(Initialize));

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseCommissioningViewModel"/> class.
        /// </summary>
        public BaseCommissioningViewModel()
        {
            StatusBar = new StatusBarViewModel();
            Targets = new TargetsViewModel();

            WorkspaceManager = Navigator.Instance.Register<WorkspaceManagerViewModel>(nameof(WorkspaceManagerViewModel));

            Messenger.Instance.Register<WorkspaceMessage>(this, ProcessWorkspaceMessage);

            AddKeyboardAction(InputKey.S, ModifierKey.Control, WorkspaceManager.SaveWorkspace);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Method run when the application is closing. Can be overriden by derived classes.
        /// </summary>
        /// <param name="operation">The loading operation.</param>
        /// <param name="force">If the exit should be forced.</param>
        protected virtual bool OnExit(LoadingOperation operation, bool force)
        {
            if (!force)
            {
                WorkspaceManager.CloseWorkspace();
            }

            // DeInitialize the targets
            Targets.Deinitialize();

            // Save current views layout
            PlatformService.SaveViewsLayout(this);

            return true;
        }

        /// <summary>
        /// Method run when the application is starting. Can be overriden by derived classes.
        /// </summary>
        protected virtual void OnStart(LoadingOperation operation)
        {
            // Copy the default targets file if the user folder doesn't have one.
            var userTargetsFilePath = PathUtils.Combine(PlatformService.ApplicationDataDirectory, "UserTargets.xml");

            if (!File.Exists(userTargetsFilePath))
            {
                FileUtils.CopySafe(PathUtils.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "DefaultTargets.xml"),
                                   userTargetsFilePath);
            }

            // Initialize the targets
            Targets.Initialize(userTargetsFilePath);
        }

        private void Close()
            => ExitAsync();

        private void Closing(CancelEventArgs e)
        {
            if (!isClosed)
            {
                e.Cancel = true;
                ExitAsync();
            }
        }

        private void ProcessWorkspaceMessage(WorkspaceMessage message)
        {
            switch (message.Action)
            {
                case WorkspaceAction.ExitApplication:
                    ExitAsync(message.ForceOperation);
                    break;
                case WorkspaceAction.RestartApplication:
                    ExitAsync(message.ForceOperation, true);
                    break;
            }
        }

        private Task ExitAsync(bool force = false, bool restart = false)
        {
            LoadingOperation operation = new LoadingOperation(ComponentsStrings.LoadingPleaseWait, ComponentsStrings.LoadingPleaseWait, 1000);

            return LoadingService.ExecuteOperationAsync(operation, () =>
            {
                Messenger.Instance.Send(new WorkspaceMessage(WorkspaceAction.OnExitingApplication));

                if (OnExit(operation, force))
                {
                    isClosed = true;

                    LoadingService.EndOperation(operation);

                    Disappear();

                    if (restart)
                    {
                        PlatformService.StartApplication(null);
                    }
                }
            });
        }

        private void Initialize()
        {
            LoadingOperation operation = new LoadingOperation(ComponentsStrings.LoadingPleaseWait, ComponentsStrings.LoadingPleaseWait, 1000);

            LoadingService.ExecuteOperationAsync(operation, () =>
            {
                OnStart(operation);
            });
        }

        #endregion
    }
}
