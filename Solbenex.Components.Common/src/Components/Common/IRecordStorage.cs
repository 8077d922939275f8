using System.Collections.Generic;
using System.IO;

namespace Solbenex.Components.Common
{
	/// <summary>
	/// Named streams (records) kept by a device or repository; see <see cref="RecordStorageSerializer"/>.
	/// </summary>
	public interface IRecordStorage
	{
		void Set(string key, Stream stream, ProgressDelegate progress);
		Stream Get(string key);
		Stream Get(string key, out string checksum);
		void Delete(string key);
		bool Exists(string key);
		IEnumerable<string> Keys { get; }
		bool IsReadOnly { get; }
		bool IsHidden { get; }
	}
}
