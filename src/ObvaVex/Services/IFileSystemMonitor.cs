/*
 * A watched path, the kind of change seen, and a reset call.
 */
namespace ObvaVex.Services
{
    public interface IFileSystemMonitor
    {
        MonitorChangeType ChangeType { get; }

     
        string FullPath { get; }

      
        void ResetChanges();
    }
}
