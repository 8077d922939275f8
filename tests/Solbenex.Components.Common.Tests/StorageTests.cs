/*
 * Checks two storage layers. RecordStorageSerializer runs over an in-memory IRecordStorage,
 * showing that an encrypted record reads back but is not stored as plain text. FileCache shows
 * that its index of keys to file names is read back by a second instance on the same folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Solbenex.Components.Common;
using Xunit;

namespace Solbenex.Components.Common.Tests
{
	public class StorageTests
	{
		/// <summary>
		/// Records kept in memory.
		/// </summary>
		private sealed class MemoryRecordStorage : IRecordStorage
		{
			private readonly Dictionary<string, byte[]> records = new Dictionary<string, byte[]>();

			public void Set(string key, Stream stream, ProgressDelegate progress)
			{
				// Copying means the serializer may close or reuse its stream once Set returns.
				MemoryStream copy = new MemoryStream();
				stream.CopyTo(copy);
				records[key] = copy.ToArray();
			}

			public Stream Get(string key)
			{
				byte[] bytes;
				// A missing key yields null, not an exception.
				return records.TryGetValue(key, out bytes) ? new MemoryStream(bytes) : null;
			}

			public Stream Get(string key, out string checksum)
			{
				// No checksum is kept, so the out value is always null.
				checksum = null;
				return Get(key);
			}

			public void Delete(string key) { records.Remove(key); }
			public bool Exists(string key) { return records.ContainsKey(key); }
			public IEnumerable<string> Keys { get { return records.Keys; } }
			public bool IsReadOnly { get { return false; } }
			public bool IsHidden { get { return false; } }
			/// <summary>
			/// Raw indexes the dictionary directly, so a missing key throws, unlike Get.
			/// </summary>
			public byte[] Raw(string key) { return records[key]; }
		}

		[Fact]
		public void EncryptedRecordReadsBackAndIsNotPlainText()
		{
			MemoryRecordStorage storage = new MemoryRecordStorage();
			RecordStorageSerializer serializer = new RecordStorageSerializer(storage);

			// The final true asks for the value to be encrypted before it reaches the storage.
			serializer.Set("settings", "secret-token-value", RecordStorageSerializer.SerializeFormat.Xml, true);

			Assert.Equal("secret-token-value", serializer.Get<string>("settings"));
			// The bytes actually stored, read as UTF-8, must not contain the value.
			Assert.DoesNotContain("secret-token-value", System.Text.Encoding.UTF8.GetString(storage.Raw("settings")));
		}

		[Fact]
		public void FileCacheIndexOutlivesTheCache()
		{
			string folder = Path.Combine(Path.GetTempPath(), "cache-" + Guid.NewGuid().ToString("N"));
			try
			{
				// The first instance records album-7 against art.jpg and is then dropped.
				new FileCache(folder).Create("album-7", "art.jpg");

				// A second instance over the same folder still resolves the key, so the index is
				// kept in the folder, not in memory.
				FileInfo file = new FileCache(folder).Get("album-7");

				Assert.Equal(Path.Combine(folder, "art.jpg"), file.FullName);
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}
	}
}
