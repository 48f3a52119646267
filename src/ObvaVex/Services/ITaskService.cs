/*
 * Declares running actions as tasks, with or without a result, under a cancellation token and an
 * optional name. An event carries unhandled task exceptions.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace ObvaVex.Services
{
    public interface ITaskService
    {
        event EventHandler<TaskExceptionEventArgs> UnhandledTaskException;

        Task DoAction(Action action, CancellationToken cancellationToken, String actionName = "");

        Task<TResult> DoAction<TResult>(Func<TResult> action, CancellationToken cancellationToken, String actionName = "");
    }
}
