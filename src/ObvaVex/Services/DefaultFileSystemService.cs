/*
 * Implements IFileSystemService without watching anything. Adding a monitor reports false, lookups
 * find none, removal reports no change and disabling does nothing, so callers must handle these
 * not-monitored results.
 */
namespace ObvaVex.Services
{
    using System;
    using System.Collections.Generic;

    public class DefaultFileSystemService : IFileSystemService
    {
        public bool AddMonitor(object subscriber, string fullPath, Action<string, MonitorChangeType> callback, bool autoremove = false)
        {
            return false;
        }

        public void DisableMonitor(object subscriber, string fullPath, bool autoreset = true)
        {
        }

        public IList<IFileSystemMonitor> GetChangedMonitors(object subscriber)
        {
            // Returns a new empty list on each call, never null.
            return new List<IFileSystemMonitor>();
        }

        public MonitorChangeType? RemoveMonitor(object subscriber, string fullPath)
        {
            return null;
        }

        public bool TryGetMonitor(object subscriber, string fullPath, out IFileSystemMonitor monitor)
        {
            monitor = null;
            return false;
        }
    }
}
