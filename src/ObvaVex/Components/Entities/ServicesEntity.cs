/*
 * Abstract base giving derived entities service properties that are resolved lazily. Each property
 * asks IoC for its service on the first read and caches the result in a private field, so later
 * reads on the same entity reuse it. No lock guards the first read, so concurrent first reads can
 * each resolve.
 */
using ObvaVex.Components.Services;
using ObvaVex.Services;

namespace ObvaVex.Components.Entities
{
    /// <summary>
    /// Implements an entity with access to services provider.
    /// </summary>
    public abstract class ServicesEntity : ValidationEntity
    {
        #region Services

        /// <summary>
        /// Fields stay null until first read. A null from Resolve is not cached, so the next read
        /// tries again.
        /// </summary>
        private IClipboardService clipboardService;
        private IDialogService dialogService;
        private IDispatcherService dispatcherService;
        private ILoadingService loadingService;
        /// <summary>
        /// The cached logger is whatever Initialize returns when given this entity, so each entity
        /// keeps its own result.
        /// </summary>
        private ILoggerService loggerService;
        private IPlatformService platformService;
        private ISettingsService settingsService;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the clipboard service instance.
        /// </summary>
        public IClipboardService ClipboardService => 
            this.clipboardService ?? (this.clipboardService = IoC.Instance.Resolve<IClipboardService>());

        /// <summary>
        /// Gets the dialog service instance.
        /// </summary>
        public IDialogService DialogService => 
            this.dialogService ?? (this.dialogService = IoC.Instance.Resolve<IDialogService>());

        /// <summary>
        /// Gets the dispatcher service instance.
        /// </summary>
        public IDispatcherService DispatcherService => 
            this.dispatcherService ?? (this.dispatcherService = IoC.Instance.Resolve<IDispatcherService>());

        /// <summary>
        /// Gets the loading service instance.
        /// </summary>
        public ILoadingService LoadingService => 
            this.loadingService ?? (this.loadingService = IoC.Instance.Resolve<ILoadingService>());

        /// <summary>
        /// Gets the logger service instance.
        /// </summary>
        public ILoggerService LoggerService => 
            this.loggerService ?? (this.loggerService = IoC.Instance.Resolve<ILoggerService>().Initialize(this));

        /// <summary>
        /// Gets the platform service instance.
        /// </summary>
        public IPlatformService PlatformService => 
            this.platformService ?? (this.platformService = IoC.Instance.Resolve<IPlatformService>());

        /// <summary>
        /// Gets the settings service instance.
        /// </summary>
        public ISettingsService SettingsService => 
            this.settingsService ?? (this.settingsService = IoC.Instance.Resolve<ISettingsService>());

        #endregion
    }
}
