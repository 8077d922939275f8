using System.IO;

namespace Solbenex.Components.Common
{
	/// <summary>
	/// Files kept in a folder under keys; implemented by <see cref="FileCache"/>.
	/// </summary>
	public interface IFileCache
	{
		FileInfo Create(string key, string filename);
		FileInfo Get(string key);
		void Remove(string key);
		bool Exists(string key);
		void Clear();
	}
}
