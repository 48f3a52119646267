/*
 * Dispatcher for code with no separate UI thread: every call runs the delegate at once on the
 * caller's thread, and CheckAccess always reports true.
 */
using System;
using System.Threading.Tasks;

using ObvaVex.Utils;

namespace ObvaVex.Components.Services
{
    public class DefaultDispatcherService : IDispatcherService
    {
        public bool CheckAccess()
        {
            return true;
        }

        public void ExecuteOnBackgroundThread(Action action)
        {
            // Runs synchronously on the calling thread; nothing is moved to the background.
            action();
        }

        public void ExecuteOnUiThread(Action action)
        {
            action();
        }

        public T ExecuteOnUiThread<T>(Func<T> action)
        {
            return action();
        }

        public void ExecuteOnUiThreadAsync(Action action)
        {
            // This fire-and-forget variant goes through TaskUtils.DoAction, unlike the other
            // members, which invoke the delegate directly.
            TaskUtils.DoAction(action, "ExecuteOnUiThreadAsync");
        }

        public async Task ExecuteOnUiThreadAsync(Func<Task> action)
        {
            // Awaits the delegate's task, so its exceptions surface in the returned task.
            await action();
        }
    }
}
