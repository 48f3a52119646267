/*
 * Runs actions on the thread pool and reports their failures through UnhandledTaskException before
 * letting the returned task fault. Cancellation thrown inside an action is swallowed, so such a
 * task ends as completed, with default(TResult) for the generic overload.
 */
namespace ObvaVex.Services
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;

    public class DefaultTaskService : DisposableEntity, ITaskService
    {
        public event EventHandler<TaskExceptionEventArgs> UnhandledTaskException;

        public virtual Task DoAction(Action action, CancellationToken cancellationToken, string actionName = "")
        {
            // The token only cancels a task that has not started yet; once the task is running,
            // the action must observe cancellation itself.
            return Task.Run(() =>
            {
                try
                {
                    action();
                }
                catch (OperationCanceledException)
                {
                    //do nothing, rethrowing might cause errors beyond that of this task
                }
                catch (Exception exception)
                {
                    // Example: an action named "Save" that throws IOException raises the event
                    // with an Exception whose message is "Exception executing action 'Save'" and
                    // whose inner exception is the IOException. The rethrow then faults the task
                    // with the original IOException.
                    OnUnhandledTaskException(exception, actionName);
                    throw;
                }
            }, cancellationToken);
        }

        public virtual Task<TResult> DoAction<TResult>(Func<TResult> action, CancellationToken cancellationToken, string actionName = "")
        {
            return Task<TResult>.Run(() =>
            {
                TResult retVal = default(TResult);
                try
                {
                    retVal = action();
                }
                catch (OperationCanceledException)
                {
                    //do nothing, rethrowing might cause errors beyond that of this task
                }
                catch (Exception exception)
                {
                    OnUnhandledTaskException(exception, actionName);
                    throw;
                }

                return retVal;
            }, cancellationToken);
        }

        /// <summary>
        /// Virtual so subclasses can intercept each reported failure. The event fires on the
        /// thread-pool thread that ran the action.
        /// </summary>
        protected virtual void OnUnhandledTaskException(Exception exception)
        {
            UnhandledTaskException?.Invoke(this, new TaskExceptionEventArgs(exception));
        }

        private void OnUnhandledTaskException(Exception exception, string actionName)
        {
            OnUnhandledTaskException(new Exception(string.Format("Exception executing action '{0}'", actionName), exception));
        }
    }
}
