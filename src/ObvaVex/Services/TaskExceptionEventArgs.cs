/*
 * Carries the exception that DefaultTaskService reports through UnhandledTaskException, already
 * wrapped with the action name.
 */
namespace ObvaVex.Services
{
    using System;

    public class TaskExceptionEventArgs : EventArgs
    {
        public Exception Exception { get; private set; }

        public TaskExceptionEventArgs(Exception exception)
        {
            Exception = exception;
        }
    }
}
