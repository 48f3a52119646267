using System;
using System.Threading;
using System.Threading.Tasks;

namespace ObvaVex.Commissioning.Mobile.Services
{
    /// <summary>
    /// Helper to Run Async methods synchronously
    /// </summary>
    public static class AsyncHelper
    {
        /// <summary>
        /// Default task factory to execute tasks synchronously
        /// </summary>
        private static readonly TaskFactory _myTaskFactory = new TaskFactory(CancellationToken.None, TaskCreationOptions.None, TaskContinuationOptions.None, TaskScheduler.Default);

        /// <summary>
        /// Runs task synchronously
        /// </summary>
        /// <typeparam name="TResult">Result returned by the task</typeparam>
        /// <param name="func">Function to be executed, asynchronously</param>
        /// <returns>Async task result</returns>
        public static TResult RunSync<TResult>(Func<Task<TResult>> func) => _myTaskFactory.StartNew(func).Unwrap().GetAwaiter().GetResult();

        /// <summary>
        /// Runs task synchronously
        /// </summary>               
        /// <param name="func">Function to be executed, asynchronously</param>        
        public static void RunSync(Func<Task> func) => _myTaskFactory.StartNew(func).Unwrap().GetAwaiter().GetResult();
    }
}
