namespace Solbenex.Components.Common {
	using System;
	using System.IO;
	using System.Xml;
	using System.Xml.Serialization;

	/// <summary>
	/// Maps keys to full file paths inside one folder and saves that map as an XML index file after
	/// every change, so the map outlives the process.
	/// </summary>
	public class FileCache : IFileCache
	{
		private const string indexName = "index";
		private readonly string folderPath;
		private readonly string indexPath;
		private SerializableDictionary<string, string> items = new SerializableDictionary<string, string>();
		private readonly object threadLock = new object();

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="folderPath">path to cache folder</param>
		/// <exception cref="DirectoryNotFoundException">A file exists with that name</exception>
		public FileCache(string folderPath)
		{
			this.folderPath = folderPath;
			// A file with the folder's name blocks the cache, so the constructor refuses rather
			// than later failing to write into it.
			if (File.Exists(folderPath))
				throw new DirectoryNotFoundException();

			if (!Directory.Exists(folderPath))
				Directory.CreateDirectory(folderPath);

			// The index sits in the cache folder itself, so Clear removes it along with the cached
			// files.
			this.indexPath = Path.Combine(folderPath, indexName);
			this.Load();
		}

		#region IFileCache Members

		/// <summary>
		/// Creates a new item.
		/// </summary>
		/// <param name="key">The unique key that identifies this item.</param>
		/// <param name="filename">The filename the item will be saved as.</param>
		/// <returns>A FileInfo for the new item.</returns>
		public FileInfo Create(string key, string filename)
		{
			lock (this.threadLock)
			{
				string fullPath = Path.Combine(folderPath, filename);

				// Reusing a key replaces its path without deleting the old file. Only the index
				// entry changes; the returned file is not created here.
				UpdateIndex(() => items[key] = fullPath);

				return new FileInfo(fullPath);
			}
		}

		/// <summary>
		/// Retrieve an item from the cache.
		/// </summary>
		/// <param name="key">The unique key to lookup.</param>
		/// <returns>A FileInfo for the item.</returns>
		public FileInfo Get(string key)
		{
			FileInfo value = null;

			lock (this.threadLock)
			{
				if (this.items.ContainsKey(key))
					value = new FileInfo(this.items[key]);
			}
			return value;
		}

		/// <summary>
		/// Removes an item from the cache.
		/// </summary>
		/// <param name="key">The unique key that identifies this item.</param>
		public void Remove(string key)
		{
			lock (this.threadLock)
			{
				if (this.items.ContainsKey(key))
				{
					// The file is deleted before the index entry is removed, so if the delete
					// throws, the entry stays and the index is not rewritten.
					File.Delete(items[key]);
					UpdateIndex(() => this.items.Remove(key));
				}
			}
		}

		/// <summary>
		/// Check if an item exists in the cache.
		/// </summary>
		/// <param name="key">The unique key that identifies this item.</param>
		public bool Exists(string key)
		{
			bool result;

			lock (this.threadLock)
				result = this.items.ContainsKey(key) && File.Exists(items[key]);
			return result;
		}

		/// <summary>
		/// Clears all items from the cache.
		/// </summary>
		public void Clear()
		{
			lock (this.threadLock)
			{
				foreach (string file in Directory.GetFiles(this.folderPath))
				{
					try
					{
						File.Delete(file);
					}
					catch(Exception e)
					{
						// A file that cannot be deleted is logged and skipped so the rest are
						// still removed. A file left behind then makes the folder delete below
						// throw.
						ErrorLog.Default.WriteError(e, file);
					}
				}

				this.items = new SerializableDictionary<string, string>();

				if(File.Exists(this.indexPath))
					File.Delete(this.indexPath);

				if(Directory.Exists(this.folderPath))
					Directory.Delete(this.folderPath);

				Directory.CreateDirectory(this.folderPath);
			}
		}

		#endregion

		private void UpdateIndex(MethodDelegate uow)
		{
			// The change is applied before the save, so a failed save leaves memory ahead of the
			// file on disk.
			uow();
			this.Save();
		}

		private void Load()
		{
			if (File.Exists(this.indexPath))
			{
				using (FileStream stream = new FileStream(this.indexPath, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					XmlReaderSettings settings = new XmlReaderSettings();
					// The index is read with DTDs prohibited and no resolver, so the file cannot
					// pull in external entities.
					settings.DtdProcessing = DtdProcessing.Prohibit;
					settings.XmlResolver = null;
					using (XmlReader reader = XmlReader.Create(stream, settings))
					{
						XmlSerializer deserialiser = new XmlSerializer(typeof(SerializableDictionary<string, string>));
						this.items = (SerializableDictionary<string, string>)deserialiser.Deserialize(reader);
					}
				}
			}
		}

		private void Save()
		{
			// Create truncates the old index, so the saved file always mirrors the whole map.
			using (FileStream stream = new FileStream(this.indexPath, FileMode.Create, FileAccess.Write, FileShare.None))
			{
				XmlSerializer serializer = new XmlSerializer(typeof(SerializableDictionary<string, string>));
				serializer.Serialize(stream, this.items);
			}
		}
	}
}
