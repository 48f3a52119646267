using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using ObvaVex.Commissioning.Mobile.Services.Contracts;
using ObvaVex.Components.Services;
using ObvaVex.Mobile.Contracts;
using ObvaVex.Utils;

namespace ObvaVex.Commissioning.Mobile.Services
{
    /// <summary>
    /// Mobile dialog service implementation
    /// In the base class that exposes the methods of the IDialogService
    /// </summary>
    public abstract class MobileDialogService : DefaultDialogService, IMobileDialogService
    {
        /// <summary>
        /// Tells if the app is sleeping
        /// </summary>
        public bool IsSleeping { get; set; }
        /// <summary>
        /// Information about the app popups
        /// </summary>
        public IPopupService PopupService { get; }

        #region Constructors

        /// <summary>
        /// Creates an instance of this service
        /// </summary>
        /// <param name="dispatcherService">Informs a dispatcher service</param>
        /// <param name="loadingService">Informs a loading service</param>
        /// <param name="popupService">Informs a popup service</param>
        public MobileDialogService(IDispatcherService dispatcherService, ILoadingService loadingService, IPopupService popupService) : base(dispatcherService, loadingService)
        {
            PopupService = popupService;
        }

        #endregion        

        #region Methods

        /// <summary>
        /// Requests a string input from the user
        /// </summary>
        /// <param name="settings">Dialog settings to be used</param>
        /// <returns>String input from the user, or null if the operation was canceled</returns>
        public override string RequestInput(DialogInputSettings settings) => AsyncHelper.RunSync(() => ExecuteForeground(() => PopupService.RequestInput(settings)));

        /// <summary>
        /// Requests an input from the user
        /// </summary>
        /// <param name="settings">Dialog settings to be used</param>
        /// <returns>Integer input from the user, or null if the operation was canceled</returns>
        public override int? RequestInteger(DialogInputIntegerSettings settings) => AsyncHelper.RunSync(() => ExecuteForeground(() => PopupService.RequestInteger(settings)));

        /// <summary>
        /// Selects multiple inputs from the user
        /// </summary>
        /// <param name="settings">Dialog settings to be used</param>
        /// <returns>Inputs from the user, or null if the operation was canceled</returns>
        public override string[] SelectInput(DialogInputSettings settings) => AsyncHelper.RunSync(() => ExecuteForeground(() => PopupService.SelectInput(settings)));

        /// <summary>
        /// Shows a message to the user
        /// </summary>
        /// <param name="settings">Dialog settings to be used</param>
        public override DialogResult ShowMessage(DialogMessageSettings settings) => AsyncHelper.RunSync(() => ExecuteForeground(() => PopupService.ShowMessage(settings)));

        /// <summary>
        /// Shows a message (Fire and forget asynchronously)
        /// </summary>
        /// <param name="settings">Dialog settings to be used</param>
        /// <param name="timeoutMilliseconds">Timeout to close the popup</param>
        public override void ShowMessageAsync(DialogMessageSettings settings, int timeoutMilliseconds = 2000) => ExecuteForeground(() => PopupService.ShowMessageAsync(settings, timeoutMilliseconds)).ConfigureAwait(false);

        /// <summary>
        /// Opens a file from the operating system
        /// </summary>
        /// <param name="title">Title of the file dialog</param>
        /// <param name="defaultFileName">Default filename</param>
        /// <param name="defaultExtension">Default file extension</param>
        /// <param name="fileName">Filename of the selected file</param>
        /// <returns>File stream, or null if the user cancelled the operation</returns>
        public abstract Stream BrowseFile(string title, string defaultFileName, string defaultExtension, out string fileName);

        /// <summary>
        /// Saves the given file
        /// </summary>
        /// <param name="path">Path of the file to be saved</param>
        /// <returns>Result of the operation</returns>
        public abstract bool SaveFile(string path);


        /// <summary>
        /// Displays this operation in the UI Thread (wait the app to wake up)
        /// </summary>
        /// <typeparam name="T">Result type of the operation</typeparam>
        /// <param name="operation">Operation to be executed</param>
        /// <returns>Result of the operation</returns>
        protected T ExecuteForeground<T>(Func<T> operation)
        {
            var result = default(T);
            try
            {
                Thread.Sleep(250);
                LoadingService.Suspend();
                Thread.Sleep(250);
                
                //Waits for the application to be awake
                while (IsSleeping)
                    TaskUtils.Delay(100);

                result = operation();
            }
            finally
            {
                Thread.Sleep(250);
                LoadingService.Resume();
            }
            return result;
        }

        /// <summary>
        /// Displays this operation in the UI Thread (wait the app to wake up)
        /// </summary>
        /// <param name="operation">Operation to be executed</param>
        protected void ExecuteForeground(Action operation)
        {
            try
            {
                Thread.Sleep(250);
                LoadingService.Suspend();
                Thread.Sleep(250);

                //Waits for the application to be awake
                while (IsSleeping)
                    TaskUtils.Delay(100);

                operation();
            }
            finally
            {
                Thread.Sleep(250);
                LoadingService.Resume();
            }
        }

        /// <summary>
        /// Displays this operation in the UI Thread (wait the app to wake up)
        /// </summary>
        /// <typeparam name="T">Result type of the operation</typeparam>
        /// <param name="operation">Operation to be executed</param>
        /// <returns>Result of the operation</returns>
        protected async Task<T> ExecuteForeground<T>(Func<Task<T>> operation)
        {
            T result = default;
            try
            {
                await Task.Delay(100);
                LoadingService.Suspend();
                await Task.Delay(100);

                //Waits for the application to be awake
                while (IsSleeping)
                    await Task.Delay(100);

                result = await operation();
            }
            finally
            {
                await Task.Delay(100);
                LoadingService.Resume();
                await Task.Delay(100);
            }
            return result;
        }

        /// <summary>
        /// Displays this operation in the UI Thread (wait the app to wake up)
        /// </summary>
        /// <param name="operation">Operation to be executed</param>
        /// <returns>Task awaiter</returns>
        protected async Task ExecuteForeground(Func<Task> operation)
        {
            try
            {
                await Task.Delay(100);
                LoadingService.Suspend();
                await Task.Delay(100);

                //Waits for the application to be awake
                while (IsSleeping)
                    await Task.Delay(100);

                await operation();
            }
            finally
            {
                await Task.Delay(100);
                LoadingService.Resume();
                await Task.Delay(100);
            }
        }

        #endregion
    }
}
