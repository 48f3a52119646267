/*
 * Discards every log message and exception it receives, and Flush has nothing to write.
 */
namespace ObvaVex.Services
{
    using System;

    public class DefaultLoggerService : ILoggerService
    {
        /// <summary>
        /// Returns the same instance and ignores the argument, so calls to Initialize can be
        /// chained.
        /// </summary>
        public ILoggerService Initialize(object logged)
        {
            return this;
        }

        public void Trace(string message, Exception exception = null)
        {
        }

        public void Debug(string message, Exception exception = null)
        {
        }

        public void Info(string message, Exception exception = null)
        {
        }

        public void Warn(string message, Exception exception = null)
        {
        }

        public void Error(string message, Exception exception = null)
        {
        }

        public void Fatal(string message, Exception exception = null)
        {
        }

        public void Flush()
        {
        }
    }
}
