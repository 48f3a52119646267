/*
 * Dialog service for runs with no user interface: every prompt returns a fixed answer at once
 * without asking anyone. The methods are virtual so a subclass can replace individual dialogs.
 * ExecuteForeground lets such overrides run on the UI thread with the loading indicator paused.
 */
using System;

using ObvaVex.Components.Entities;

namespace ObvaVex.Components.Services
{
    /// <summary>
    /// Implementación de la interfaz IDialogService para aplicaciones que no
    /// tienen interfáz de usuario.
    /// </summary>
    public class DefaultDialogService : DisposableEntity, IDialogService
    {
        #region Attributes

        public IDispatcherService DispatcherService { get; private set; }
        public ILoadingService LoadingService { get; private set; }

        #endregion

        #region Constructors

        public DefaultDialogService(IDispatcherService dispatcherService, ILoadingService loadingService)
        {
            DispatcherService = dispatcherService;
            LoadingService = loadingService;
        }

        #endregion

        #region Methods

        public virtual string[] BrowseFile(DialogFileSettings settings)
        {
            // Null means no file was chosen. SaveFile and BrowseFolder return an empty string
            // instead.
            return null;
        }

        public virtual string BrowseFolder(string defaultFolderName = null)
        {
            return string.Empty;
        }

        public virtual void HideNotification()
        {
        }

        public virtual string RequestInput(DialogInputSettings settings)
        {
            return null;
        }

        public virtual int? RequestInteger(DialogInputIntegerSettings settings)
        {
            // Returns 0 rather than null, so callers receive a value as if one had been entered.
            return 0;
        }

        public virtual string SaveFile(DialogFileSettings settings)
        {
            return string.Empty;
        }

        public virtual string[] SelectInput(DialogInputSettings settings)
        {
            return null;
        }

        public virtual DialogResult ShowMessage(DialogMessageSettings settings)
        {
            // None, so the answer matches neither OK nor Cancel.
            return DialogResult.None;
        }

        public virtual void ShowMessageAsync(DialogMessageSettings settings, int timeoutMilliseconds = 2000)
        {
        }

        public virtual IDialog NonModalShowMessage(DialogMessageSettings settings)
        {
            // No dialog object is created; callers get null back.
            return null;
        }

        public virtual void ShowNotification(DialogMessageSettings settings)
        {
        }

        #endregion

        #region Helpers

        protected T ExecuteForeground<T>(Func<T> operation)
        {
            // Runs through the dispatcher and returns its result, so the operation's value comes
            // back to the caller.
            return DispatcherService.ExecuteOnUiThread(() =>
            {
                T result = default(T);
                try
                {
                    // Loading is suspended while the operation runs and is resumed in finally, so
                    // an exception from the operation still resumes it before propagating.
                    LoadingService.Suspend();
                    result = operation();
                }
                finally
                {
                    LoadingService.Resume();
                }
                return result;
            });
        }

        #endregion
    }
}
