/*
 * Declares a logger with six severity methods, from Trace to Fatal, each taking a message and an
 * optional exception, plus Flush.
 */
using System;
using System.Diagnostics;

namespace ObvaVex.Services
{
    public interface ILoggerService
    {
        /// <summary>
        /// Returns an ILoggerService, so calls can be chained after Initialize.
        /// </summary>
        ILoggerService Initialize(object logged);
        
        void Trace(string message, Exception exception = null);

        void Debug(string message, Exception exception = null);

        void Info(string message, Exception exception = null);

        void Warn(string message, Exception exception = null);

        void Error(string message, Exception exception = null);

        void Fatal(string message, Exception exception = null);

        void Flush();
    }
}
