using System;
using System.Threading;
using System.Threading.Tasks;
using ObvaVex.Services;

namespace ObvaVex.Utils
{
    /// <summary>
    /// Task utils: runs actions in the background through the <see cref="ITaskService"/>
    /// </summary>
    public static class TaskUtils
    {
        /// <summary>
        /// Runs the action in the background
        /// </summary>
        /// <param name="action">Action</param>
        /// <param name="actionName">Name of the action, for the error report</param>
        public static Task DoAction(Action action, string actionName = "")
        {
            return DoAction(action, CancellationToken.None, actionName);
        }

        /// <summary>
        /// Runs the action in the background until it ends or is canceled
        /// </summary>
        public static Task DoAction(Action action, CancellationToken cancellationToken, string actionName = "")
        {
            return IoC.Instance.Resolve<ITaskService>().DoAction(action, cancellationToken, actionName);
        }

        /// <summary>
        /// Runs the function in the background
        /// </summary>
        public static Task<TResult> DoAction<TResult>(Func<TResult> action, string actionName = "")
        {
            return IoC.Instance.Resolve<ITaskService>().DoAction(action, CancellationToken.None, actionName);
        }

        /// <summary>
        /// Runs the action in the background after the given delay, unless canceled meanwhile
        /// </summary>
        public static Task DoActionDelayed(int delay, Action action, string actionName = "")
        {
            return DoActionDelayed(delay, action, CancellationToken.None, actionName);
        }

        /// <summary>
        /// Runs the action in the background after the given delay, unless canceled meanwhile
        /// </summary>
        public static Task DoActionDelayed(int delay, Action action, CancellationToken cancellationToken, string actionName = "")
        {
            return DoAction(() =>
            {
                Delay(delay, cancellationToken);
                if (!cancellationToken.IsCancellationRequested)
                    action();
            }, cancellationToken, actionName);
        }

        /// <summary>
        /// Blocks the current thread for the given milliseconds
        /// </summary>
        public static void Delay(int milliseconds)
        {
            Delay(milliseconds, CancellationToken.None);
        }

        /// <summary>
        /// Blocks the current thread for the given milliseconds, or until canceled
        /// </summary>
        public static void Delay(int milliseconds, CancellationToken cancellationToken)
        {
            if (milliseconds > 0)
                cancellationToken.WaitHandle.WaitOne(milliseconds);
        }
    }
}
