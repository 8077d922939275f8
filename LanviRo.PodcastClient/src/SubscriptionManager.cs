/*
 * Coordinates subscriptions between the feed downloader and the podcast store. Lookups by URI
 * check the store first and download only on a miss, and newly downloaded feeds are created in the
 * store. Subscribe, preview and the existence check lock on the instance, so one caller's download
 * blocks the others. Also exports a subscription list to an OPML file in the temp folder.
 */
using System;
using System.Collections.Generic;
using Argotic.Common;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;
using LanviRo.PodcastClient.Parser;

namespace LanviRo.PodcastClient
{
	public class SubscriptionManager : ISubscriptionManager
	{
		private readonly IPLSessionFactory sessionFactory;
		private readonly PodcastAccess podcastAdapter;
		/// <summary>
		/// Null until HasSubscriptions first queries the store; after that, the cached answer is
		/// returned without another query.
		/// </summary>
		private bool? hasExistingPodcasts = null;
		
		public SubscriptionManager(IPLSessionFactory plSessionFactory)
		{
			sessionFactory = plSessionFactory;
			podcastAdapter = new PodcastAccess(sessionFactory);
		}

		public SubscriptionStatus Subscribe(Uri subscriptionUri,
			out IPodcastData podcastData)
		{
			lock (this)
			{
				// A stored record short-circuits to AlreadySubscribed, with that record placed in
				// the out parameter.
				podcastData = podcastAdapter.GetByUri(subscriptionUri);
	
				if (podcastData == null)
				{
					// On a download or parse failure, podcastData stays null and InvalidFeed is
					// returned.
					podcastData = PodcastDownloadService.DownloadPodcast(subscriptionUri);
					if (podcastData != null)
					{
						podcastAdapter.Create(podcastData);
						return SubscriptionStatus.Successful;
					}
					else
					{
						return SubscriptionStatus.InvalidFeed;
					}
				}
			}

			return SubscriptionStatus.AlreadySubscribed;
		}

		public void Subscribe(IPodcastData podcastData)
		{
			lock (this)
			{
				podcastAdapter.Create(podcastData);
			}
		}

		public IPodcastData GetSubscriptionPreview(Uri feedUri)
		{
			lock (this)
			{
				var podcastData = podcastAdapter.GetByUri(feedUri);
                if (podcastData == null)
                {
                    // Unlike Subscribe, a downloaded preview is returned without being stored.
                    return PodcastDownloadService.DownloadPodcast(feedUri);
                }

				return podcastData;
			}
		}

		public bool Unsubscribe(IPodcastData podcast, bool deleteEpisodeFiles)
		{
			if (podcast == null)
			{
				return false;
			}

			// Store errors are logged and reported as false rather than thrown.
			try
			{
				podcastAdapter.Delete(podcast, deleteEpisodeFiles);
				return true;
			}
			catch (Exception exc)
			{
				ErrorLog.Default.WriteError(exc, "Failed to unsubscribe from '" + podcast.Name + "'");
			}

			return false;
		}

        [Obsolete]
        public ICollection<IPodcastData> GetAllSubscriptions()
        {
            return podcastAdapter.GetAll();
        }

        public int GetSubscriptionIdByMediaId(int id)
        {
            return podcastAdapter.GetPodcastIdByEpisodeId(id);
        }

        public static string ExportSubscriptionsAsOpml(ICollection<IPodcastData> subscriptions)
        {
            Opml opml = new Opml();
            opml.version = "1.0";

            opml.head = new Head();
            opml.head.title = "lanviRo PC Subscriptions";
            opml.head.dateCreated = SyndicationDateTimeUtility.ToRfc822DateTime(System.DateTime.Now);

            // The array is sized from Count up front and filled in enumeration order.
            opml.body = new Outline[subscriptions.Count];
            int i = 0;
            foreach (IPodcastData podcast in subscriptions)
            {
                Outline outline = new Outline();
                outline.type = "rss";
                outline.text = podcast.Name;
                outline.language = podcast.Lang;
                outline.htmlUrl = podcast.Homepage;
                outline.description = podcast.Description;
                outline.created = SyndicationDateTimeUtility.ToRfc822DateTime(podcast.CreatedDate);
                outline.title = podcast.Name;
                outline.xmlUrl = podcast.Url;

                opml.body[i] = outline;

                ++i;
            }

            // A fixed file name is used, so each export replaces the previous file and every call
            // returns the same path.
            string filename = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "dt-subscriptions.opml");
            if (System.IO.File.Exists(filename))
            {
                System.IO.File.Delete(filename);
            }

            OpmlSerializer.Serialize(filename, opml);

            return filename;
        }

		public bool HasSubscriptions()
		{
			lock (this)
			{
				if (! hasExistingPodcasts.HasValue)
				{
					hasExistingPodcasts = podcastAdapter.HasExisting();
				}

				return hasExistingPodcasts.GetValueOrDefault(false);
			}
		}
	}
}
