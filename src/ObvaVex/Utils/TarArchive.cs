using ICSharpCode.SharpZipLib.Tar;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ObvaVex.Utils
{
    /// <summary>
    /// Tar archive of files held in memory
    /// </summary>
    public class TarArchive
    {
        /// <summary>
        /// Files of the archive, in archive order (directory entries are not listed)
        /// </summary>
        public IList<TarFile> Files { get; } = new List<TarFile>();

        /// <summary>
        /// Creates an empty archive
        /// </summary>
        public TarArchive()
        {
        }

        /// <summary>
        /// Reads the files of a tar archive
        /// </summary>
        /// <param name="data">Tar archive bytes</param>
        public TarArchive(byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                Read(stream);
            }
        }

        /// <summary>
        /// Reads the files of a tar archive file
        /// </summary>
        /// <param name="path">Path of the .tar file</param>
        public TarArchive(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                Read(stream);
            }
        }

        /// <summary>
        /// Adds a file to the archive
        /// </summary>
        /// <param name="name">Name (path inside the archive)</param>
        /// <param name="content">Content bytes</param>
        public void Add(string name, byte[] content)
        {
            Files.Add(new TarFile(name, content));
        }

        /// <summary>
        /// Writes the archive
        /// </summary>
        /// <returns>Tar archive bytes</returns>
        public byte[] Save()
        {
            using (var stream = new MemoryStream())
            {
                using (var tar = new TarOutputStream(stream, Encoding.UTF8) { IsStreamOwner = false })
                {
                    foreach (TarFile file in Files)
                    {
                        TarEntry entry = TarEntry.CreateTarEntry(file.Name);
                        entry.Size = file.Content.Length;
                        tar.PutNextEntry(entry);
                        tar.Write(file.Content, 0, file.Content.Length);
                        tar.CloseEntry();
                    }
                }
                return stream.ToArray();
            }
        }

        private void Read(Stream stream)
        {
            using (var tar = new TarInputStream(stream, Encoding.UTF8) { IsStreamOwner = false })
            {
                TarEntry entry;
                while ((entry = tar.GetNextEntry()) != null)
                {
                    if (entry.IsDirectory)
                    {
                        continue;
                    }

                    using (var content = new MemoryStream())
                    {
                        tar.CopyEntryContents(content);
                        Files.Add(new TarFile(entry.Name, content.ToArray()));
                    }
                }
            }
        }
    }
}
