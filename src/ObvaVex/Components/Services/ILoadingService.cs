using System;
using System.Threading.Tasks;

namespace ObvaVex.Components.Services
{
    /// <summary>
    /// Represents a generic service to manage a loading screen and progress.
    /// </summary>
    public interface ILoadingService
    {
        /// <summary>
        /// Sends progress information to the Operative System.
        /// </summary>
        /// <param name="state">Current progress state to show in Windows TaskBar.</param>
        /// <param name="progress">Completed percentage to send to the Windows TaskBar. 0 will clear the state and 100 means completed.</param>
        /// <param name="message">Message related to the progress state.</param>
        void ShowProgress(LoadingState state, double progress = 0, string message = null);
        /// <summary>
        /// Suspends the current operation in Windows TaskBar (set a stop in the current state).
        /// </summary>
        void Suspend();
        /// <summary>
        /// Resumes the current operation in Windows TaskBar (clear the stop in the current state).
        /// </summary>
        void Resume();

        /// <summary>
        /// Executes a wrapped operation using an asynchronous action and logging them accordingly with <see cref="LoadingOperation"/> class.
        /// </summary>
        /// <param name="operation">Operation name.</param>
        /// <param name="action">Action to be executed synchronously.</param>
        Task ExecuteOperationAsync(LoadingOperation operation, Action action);
        /// <summary>
        /// Executes a wrapped operation using an asynchronous action and logging them accordingly with <see cref="LoadingOperation"/> class.
        /// </summary>
        /// <param name="operation">Operation name.</param>
        /// <param name="awaitableAction">Action to be executed asynchronously as an awaited task.</param>
        Task ExecuteOperationAsync(LoadingOperation operation, Func<Task> awaitableAction);
        /// <summary>
        /// Executes a wrapped operation using an asynchronous action with a return type and logging them accordingly with <see cref="LoadingOperation"/> class.
        /// </summary>
        /// <param name="operation">Operation name.</param>
        /// <param name="awaitableAction">Action to be executed asynchronously as an awaited task.</param>
        Task<T> ExecuteOperationAsync<T>(LoadingOperation operation, Func<Task<T>> awaitableAction);

        /// <summary>
        /// Executes a wrapped operation using a synchronous action and logging them accordingly with <see cref="LoadingOperation"/> class.
        /// </summary>
        /// <param name="operation">Operation name.</param>
        /// <param name="action">Action to be executed synchronously.</param>
        void ExecuteOperation(LoadingOperation operation, Action action);
        /// <summary>
        /// Ends the specified operation from current application.
        /// </summary>
        /// <param name="operation">Operation name to be ended.</param>
        void EndOperation(LoadingOperation operation);
    }
}
