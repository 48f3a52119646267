namespace ObvaVex.Utils
{
    /// <summary>
    /// A file held in a <see cref="TarArchive"/>
    /// </summary>
    public class TarFile
    {
        /// <summary>
        /// Name (path inside the archive)
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Content bytes
        /// </summary>
        public byte[] Content { get; }

        /// <summary>
        /// Creates a file of the archive
        /// </summary>
        /// <param name="name">Name (path inside the archive)</param>
        /// <param name="content">Content bytes</param>
        public TarFile(string name, byte[] content)
        {
            Name = name;
            Content = content;
        }
    }
}
