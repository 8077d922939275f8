/*
 * Refreshes a podcast subscription from its downloaded feed. SubscriptionUpdater fetches the feed
 * and copies changed channel fields. It then visits the podcast with two updaters: one lists feed
 * episodes not yet stored, the other lists stored episodes, neither downloaded nor pending, that
 * the feed no longer carries. Both match episodes by SourceUri, ignoring case, and the two lists
 * and a dirty flag reach podcast.Update in one call.
 */
using System;
using System.Collections.Generic;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;
using LanviRo.PodcastClient.Parser;

namespace Solbenex.Repository
{
	internal class AddNewUpdater : IPodcastUpdater
	{
		private readonly IPodcastData newPodcast;

		public IList<PodcastEpisode> EpisodesToAdd { get; private set; }

		internal AddNewUpdater(IPodcastData newPodcast)
		{
			this.newPodcast = newPodcast;
			EpisodesToAdd = new List<PodcastEpisode>();
		}

		public void Update(IPodcast podcast)
		{
			// Each feed episode is checked against every stored episode. With feed episodes A and
			// B and stored episode a only, the list becomes [B].
			foreach (PodcastEpisode newEpisode in newPodcast)
			{
				bool found = false;
				foreach (IPodcastMedia episode in podcast)
				{
					if (episode.SourceUri.Equals(newEpisode.SourceUri, StringComparison.InvariantCultureIgnoreCase))
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					EpisodesToAdd.Add(newEpisode);
				}
			}
		}
	}

	internal class FlushOldUpdater : IPodcastUpdater
	{
		private readonly IPodcastData newPodcast;

		public IList<PodcastEpisode> EpisodesToFlush { get; private set; }

		internal FlushOldUpdater(IPodcastData newPodcast)
		{
			this.newPodcast = newPodcast;
			EpisodesToFlush = new List<PodcastEpisode>();
		}

		public void Update(IPodcast podcast)
		{
            // Each item is cast to PLPodcastMedia, and a flushed item's row to PodcastEpisode.
            foreach (PLPodcastMedia episodeInPlayer in podcast.Media)
			{
				// Downloaded and pending episodes are never flushed, even when the feed has
				// dropped them.
				if (episodeInPlayer.Status == MediaStatus.Downloaded || episodeInPlayer.Status == MediaStatus.PendingDownload)
				{
					continue;
				}
				// Here found means absent from the feed; it turns false at the first matching
				// SourceUri.
				bool found = true;
				foreach (IPodcastEpisodeData episode in newPodcast)
				{
					if (episodeInPlayer.SourceUri.Equals(episode.SourceUri, StringComparison.InvariantCultureIgnoreCase))
					{
						found = false;
						break;
					}
				}
				if (found)
				{
					EpisodesToFlush.Add((PodcastEpisode)episodeInPlayer.MediaData);
				}
			}
		}
	}

	internal class SubscriptionUpdater : SubscriptionUpdaterBase
	{
        private IPLSessionFactory sessionFactory;
		/// <summary>
		/// Accumulated with |= across Update calls and never reset in this class, so once true it
		/// stays true for this instance.
		/// </summary>
		private bool isDirty;

        public SubscriptionUpdater(IPLSessionFactory sessionFactory)
		{
            this.sessionFactory = sessionFactory;
		}

		public override void Update(IPodcast podcast)
		{
			IPodcastData newPodcast = PodcastDownloadService.DownloadPodcast(podcast.Url);
			// A failed download marks the update failed and leaves the podcast unchanged.
			if (newPodcast == null)
			{
				UpdateFailed = true;
				return;
			}
			// Changed channel fields and pending preference changes both make the update dirty.
			isDirty |= UpdateMetaData(newPodcast, podcast);
			isDirty |= podcast.SubscriptionPreference.IsDirty;
			AddNewUpdater addNewUpdater = new AddNewUpdater(newPodcast);
			podcast.AcceptUpdate(addNewUpdater);
			FlushOldUpdater flushOldUpdater = new FlushOldUpdater(newPodcast);
			podcast.AcceptUpdate(flushOldUpdater);

			// Errors while applying the update are logged and recorded in UpdateFailed, not
			// propagated.
			try
			{
				podcast.Update(isDirty, addNewUpdater.EpisodesToAdd, flushOldUpdater.EpisodesToFlush);
			}
			catch (Exception ex)
			{
				ErrorLog.Default.WriteError(ex, "Failed to update subscription preferences for " + podcast.Name);
				UpdateFailed = true;
			}
		}

		/// <summary>
		/// Copies each differing field onto the podcast and reports whether anything changed; the
		/// feed's Lang is copied into Language.
		/// </summary>
		private static bool UpdateMetaData(IPodcastData from, IPodcast to)
		{
			bool isDirty = false;
			if (to.Author != from.Author)
			{
				to.Author = from.Author;
				isDirty = true;
			}
			if (to.Description != from.Description)
			{
				to.Description = from.Description;
				isDirty = true;
			}
			if (to.Homepage != from.Homepage)
			{
				to.Homepage = from.Homepage;
				isDirty = true;
			}
			if (to.Language != from.Lang)
			{
				to.Language = from.Lang;
				isDirty = true;
			}
			if (to.Name != from.Name)
			{
				to.Name = from.Name;
				isDirty = true;
			}
			if (to.Url != from.Url)
			{
				to.Url = from.Url;
				isDirty = true;
			}
			return isDirty;
		}
	}
}
