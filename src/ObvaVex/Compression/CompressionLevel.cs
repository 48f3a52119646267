namespace ObvaVex.Compression
{
    /// <summary>
    /// File compression level enumerator
    /// </summary>
    public enum CompressionLevel
    {
        Lowest,
        Low,
        Normal,
        High,
        Highest,

        /// <summary>
        /// The level used when none is chosen
        /// </summary>
        Default = Normal,

        /// <summary>
        /// The smallest output, even if it takes longer
        /// </summary>
        Optimal = Highest,

        /// <summary>
        /// Level 4 of the 0 (<see cref="Lowest"/>) to 4 (<see cref="Highest"/>) scale
        /// </summary>
        Level4 = Highest
    }
}
