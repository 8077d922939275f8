/*
 * Declares a named, readable resource with a size, a modification date and an encryption flag.
 */
namespace Solbenex.Repository
{
	using System;
	using System.IO;

	public interface IResource
	{
		string Name { get; }
		
		Stream OpenRead();

		ulong Size { get; }

		bool IsEncrypted { get; }

		DateTime ModificationDate { get; }
	}
}
