/*
 * Calls MakeShallow(true) on each podcast media item in the given collection, in its enumeration
 * order; an empty collection does nothing.
 */
using System.Collections.Generic;
using LanviRo.Infrastructure;
using Solbenex.Repository;

namespace LanviRo.Desktop.Command
{
	internal class UnDownloadPodcastMediaCommand : CancelableCommandBase
	{

		public ICollection<IPodcastMedia> MediaToDelete { get; private set; }

		public UnDownloadPodcastMediaCommand(ICollection<IPodcastMedia> mediaTodelete)
		{
			MediaToDelete = mediaTodelete;
		}

		protected override void ExecuteCommand()
		{
			foreach ( var m in MediaToDelete )
				m.MakeShallow(true);
		}
	}
}
