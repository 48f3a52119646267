/*
 * View model whose operations are bracketed by OnProcessOperationsBegin and OnProcessOperationsEnd,
 * e.g. to stop list change notifications while an operation updates the lists and to refresh the
 * bindings afterwards. Operations run one at a time; nested operations share the bracket of the
 * outermost one. The end is called at most once per ProcessOperationMinTimeWindow: an operation
 * ending sooner leaves the end pending, and the end runs once the window has passed, so that the
 * operations in between share one refresh.
 */
using System;
using System.Threading.Tasks;

using ObvaVex.Components.ViewModels;
using ObvaVex.Utils;

namespace ObvaVex.Targeting.ViewModels
{
    /// <summary>
    /// Represents a view model that processes its operations between a begin and an end.
    /// </summary>
    public abstract class BaseOperationsViewModel : BaseNavigableViewModel
    {
        #region Attributes

        /// <summary>
        /// Serializes the operations.
        /// </summary>
        private readonly object operationsLock = new object();

        /// <summary>
        /// Operations running, nested ones included.
        /// </summary>
        private int runningOperations;

        /// <summary>
        /// Set while the end of the last operations waits for the time window to pass.
        /// </summary>
        private bool endPending;

        /// <summary>
        /// Time <see cref="OnProcessOperationsEnd"/> was last called.
        /// </summary>
        private DateTime lastOperationsEnd = DateTime.MinValue;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the minimum time, in milliseconds, between two calls of
        /// <see cref="OnProcessOperationsEnd"/>; 0 ends every operation at once.
        /// </summary>
        protected int ProcessOperationMinTimeWindow { get; set; }

        #endregion

        #region Operations

        /// <summary>
        /// Runs an operation on the calling thread.
        /// </summary>
        /// <param name="action">The operation.</param>
        /// <param name="immediate">If true, the operation ends at once, without waiting for the time window.</param>
        protected void ProcessOperation(Action action, bool immediate)
        {
            bool end = false;
            try
            {
                lock (operationsLock)
                {
                    if (runningOperations++ == 0 && !endPending)
                        OnProcessOperationsBegin();

                    try
                    {
                        action();
                    }
                    finally
                    {
                        end = --runningOperations == 0 && IsEndDue(immediate);
                    }
                }
            }
            finally
            {
                // Called outside the lock, as the end may wait for the UI thread.
                if (end)
                    OnProcessOperationsEnd();
            }
        }

        /// <summary>
        /// Runs an operation on a background thread.
        /// </summary>
        /// <param name="action">The operation.</param>
        /// <returns>The task running the operation.</returns>
        protected Task ProcessOperationAsync(Action action)
        {
            return TaskUtils.DoAction(() => ProcessOperation(action, false), GetType().Name + ".ProcessOperationAsync");
        }

        /// <summary>
        /// Executed before the operations.
        /// </summary>
        protected virtual void OnProcessOperationsBegin()
        {
        }

        /// <summary>
        /// Executed after the operations.
        /// </summary>
        protected virtual void OnProcessOperationsEnd()
        {
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Tells whether the operations end now; otherwise leaves the end pending until the time
        /// window has passed. Called with the lock held.
        /// </summary>
        private bool IsEndDue(bool immediate)
        {
            var wait = ProcessOperationMinTimeWindow - (DateTime.Now - lastOperationsEnd).TotalMilliseconds;
            if (immediate || wait <= 0)
            {
                endPending = false;
                lastOperationsEnd = DateTime.Now;
                return true;
            }

            if (!endPending)
            {
                endPending = true;
                TaskUtils.DoActionDelayed((int)Math.Ceiling(wait), EndPendingOperations, GetType().Name + ".EndPendingOperations");
            }

            return false;
        }

        /// <summary>
        /// Ends the pending operations, unless an operation is running, whose own end then does.
        /// </summary>
        private void EndPendingOperations()
        {
            bool end;
            lock (operationsLock)
            {
                end = endPending && runningOperations == 0;
                if (end)
                {
                    endPending = false;
                    lastOperationsEnd = DateTime.Now;
                }
            }

            if (end)
                OnProcessOperationsEnd();
        }

        #endregion
    }
}
