namespace ObvaVex.Communication
{
    /// <summary>
    /// Profiling get profiling status
    /// </summary>
    public enum ProfilingGetProfilingStatus
    {
        VM_PROFILING_OK,
        VM_PROFILING_NOT_AVAIL,
        VM_IS_NOT_LAST_PROFILING_PACKET
    }
}
