/*
 * Declares file watching keyed by subscriber and full path. A caller adds a monitor with a
 * callback, looks one up, lists a subscriber's changed monitors, and disables or removes it.
 */
using System;
using System.Collections.Generic;

namespace ObvaVex.Services
{
    public interface IFileSystemService
    {
        bool AddMonitor(object subscriber, string fullPath, Action<string, MonitorChangeType> callback, bool autoremove = false);

      
        MonitorChangeType? RemoveMonitor(object subscriber, string fullPath);

       
        bool TryGetMonitor(object subscriber, string fullPath, out IFileSystemMonitor monitor);

     
        IList<IFileSystemMonitor> GetChangedMonitors(object subscriber);

        
        void DisableMonitor(object subscriber, string fullPath, bool autoreset = true);
    }
}
