namespace ObvaVex.Communication
{
	/// <summary>
	/// Profiling stop status
	/// </summary>
    public enum ProfilingStopStatus
    {
        VM_PROFILING_OK
    }
}
