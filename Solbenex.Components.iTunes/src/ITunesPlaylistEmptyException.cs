using System;

namespace Solbenex.Components.Common
{
	/// <summary>
	/// Thrown when a playlist holds nothing that iTunes supports, so there is nothing to export.
	/// </summary>
	public class ITunesPlaylistEmptyException : Exception
	{
		public ITunesPlaylistEmptyException() : base("The playlist has no content that iTunes supports.") {}
	}
}
