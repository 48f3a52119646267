/*
 * The kinds of file system change a monitor reports, or None.
 */
namespace ObvaVex.Services
{
    public enum MonitorChangeType
    {
        None,
        Created,
        Deleted,
        Changed,
        Renamed
    }
}
