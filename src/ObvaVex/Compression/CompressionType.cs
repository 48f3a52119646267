namespace ObvaVex.Compression
{
    /// <summary>
    /// File compression type enumerator
    /// </summary>
    public enum CompressionType
    {
        /// <summary>
        /// No compression of file stream
        /// </summary>
        None,

        /// <summary>
        /// The method of compression, that uses BZip2 algorithm.
        /// </summary>
        BZip2,

        /// <summary>
        /// The method of compression, that uses LZ4 algorithm.
        /// </summary>
        LZ4,
        /// <summary>
        /// The method of compression, that uses LZMA algorithm.
        /// </summary>
        LZMA,

        /// <summary>
        /// The raw file stream, stored as it is (same as <see cref="None"/>)
        /// </summary>
        Raw = None
    }
}
