/*
 * Refreshes a set of podcast subscriptions from their sources in one cancelable command. When
 * constructed with a null list, execution loads all subscriptions and stores them in Podcasts, so
 * afterwards Podcasts holds what was processed. Every podcast for which UpdateSubscription returns
 * false is added to FailedUpdates for the caller to inspect.
 */
using System;
using System.Collections.Generic;
using LanviRo.Infrastructure;
using LanviRo.Model.Interfaces;
using Solbenex.Repository;

namespace LanviRo.Desktop.Command
{
    internal class UpdateSubscriptionsCommand:CancelableCommandBase
    {
        public IList<IPodcast> Podcasts{get; private set;}
        public IPodcastModel PodcastModel { get; private set; }
        public IList<IPodcast> FailedUpdates { get; private set; }

        internal UpdateSubscriptionsCommand(IList<IPodcast> podcasts, IPodcastModel podcastModel)
        {
            this.Podcasts = podcasts;
            this.PodcastModel = podcastModel;
            this.FailedUpdates = new List<IPodcast>(0);
        }

        protected override void ExecuteCommand()
        {
            if (this.Podcasts == null)
            {
              PlaylistCollection playlists = PodcastModel.GetAllSubscriptions(null);
              this.Podcasts = new List<IPodcast>(playlists.Count);
              foreach (IPlaylist p in playlists) this.Podcasts.Add((IPodcast)p);
            }
            foreach (IPodcast p in this.Podcasts)
                if (!this.PodcastModel.UpdateSubscription(p, true)) this.FailedUpdates.Add(p);
        }
    }
}
