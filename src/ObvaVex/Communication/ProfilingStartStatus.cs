namespace ObvaVex.Communication
{
    /// <summary>
    /// Profiling start status
    /// </summary>
    public enum ProfilingStartStatus
    {
        VM_PROFILING_OK,
        VM_PROFILING_NOT_AVAIL
    }
}
