using System;
using System.Threading.Tasks;

namespace ObvaVex.Components.Services
{
    /// <summary>
    /// Represents a dispatcher (Thread-marshal) service to supports action to be executed on different threads.
    /// </summary>
    public interface IDispatcherService
    {
        /// <summary>
        /// Validates if the current thread is in a valid state to execute UI actions.
        /// </summary>
        bool CheckAccess();
        /// <summary>
        /// Try to execute the specified action in the UI thread.
        /// </summary>
        /// <param name="action">Action to be executed.</param>
        void ExecuteOnUiThread(Action action);
        /// <summary>
        /// Try to execute the specified action in a background thread.
        /// </summary>
        /// <param name="action">Action to be executed.</param>
        void ExecuteOnBackgroundThread(Action action);
        /// <summary>
        /// Try to execute the specified action in the UI thread and returns their value using <see cref="Func{TResult}"/>.
        /// </summary>
        T ExecuteOnUiThread<T>(Func<T> action);
        /// <summary>
        /// Try to execute the specified action in the UI thread asynchronously.
        /// </summary>
        /// <param name="action">Action to be executed.</param>
        void ExecuteOnUiThreadAsync(Action action);
        /// <summary>
        /// Try to execute the specified action in the UI thread asynchronously and returns the awaitable task to wait the result.
        /// </summary>
        /// <param name="action">Action to be executed. Supports await operations.</param>
        /// <returns>Awaitable <see cref="Task"/> to allow actions to be awaited in background.</returns>
        Task ExecuteOnUiThreadAsync(Func<Task> action);
    }
}
