using System;
using System.IO;
using ObvaVex.Utils;

namespace ObvaVex.Components.Services
{
	/// <summary>
	/// Cache of files kept in a directory, each under its key as file name. Files older than the
	/// expiration are deleted when the cache is opened.
	/// </summary>
	public class FileCacheManager
	{
		/// <summary>
		/// The directory holding the cached files
		/// </summary>
		private readonly string directory;

		/// <summary>
		/// Initializes a new instance of the <see cref="FileCacheManager"/> class, creating the
		/// directory when needed and deleting the expired files
		/// </summary>
		/// <param name="directory">The directory holding the cached files</param>
		/// <param name="expirationDays">The days a file is kept after it was stored</param>
		public FileCacheManager(string directory, int expirationDays)
		{
			this.directory = directory;

			DirectoryUtils.CreateDirIfNeeded(directory);

			var limit = DateTime.Now.AddDays(-expirationDays);
			foreach (var file in Directory.GetFiles(directory))
			{
				if (File.GetLastWriteTime(file) < limit)
					FileUtils.DeleteSafe(file);
			}
		}

		/// <summary>
		/// Gets the cached file of a key
		/// </summary>
		/// <param name="key">The key, used as file name</param>
		/// <returns>The path of the cached file, or null when the key is not cached</returns>
		public string Retrieve(string key)
		{
			var path = PathUtils.Combine(this.directory, key);
			return File.Exists(path) ? path : null;
		}

		/// <summary>
		/// Stores the content of a key in the cache, replacing any previous one
		/// </summary>
		/// <param name="key">The key, used as file name</param>
		/// <param name="content">The content to store</param>
		/// <returns>The path of the cached file</returns>
		public string Store(string key, byte[] content)
		{
			var path = PathUtils.Combine(this.directory, key);
			File.WriteAllBytes(path, content);
			return path;
		}
	}
}
