namespace ObvaVex.Compression.LZMA
{
    /// <summary>
    /// Identifiers of the coder properties passed to <see cref="ISetCoderProperties"/>
    /// </summary>
    public enum CoderPropID
    {
        DefaultProp = 0,
        DictionarySize,
        UsedMemorySize,
        Order,
        BlockSize,
        PosStateBits,
        LitContextBits,
        LitPosBits,
        NumFastBytes,
        MatchFinder,
        MatchFinderCycles,
        NumPasses,
        Algorithm,
        NumThreads,
        EndMarker
    }
}
