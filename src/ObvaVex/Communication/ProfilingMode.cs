namespace ObvaVex.Communication
{
    /// <summary>
	/// Profiling type
	/// </summary>
    public enum ProfilingMode : byte
    {
        Exclusive   = 0,
        Inclusive   = 1
    }
}
