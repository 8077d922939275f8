/*
 * A mutable value pairing a MediaType with a path string. Collections of it are passed to
 * ChangeRootDirectory.
 */
using Solbenex.Components.Common;

namespace Solbenex.Repository
{
	public struct RootDirectoryInfo
	{
		public MediaType MediaType;
		public string Path;
	}
}
