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
        Highest
    }
}
