/*
 * Subscribes the media library's podcast model to a feed URI and selects the new podcast in the
 * sidebar once the subscription succeeds. It also posts a usage statistic for the attempt,
 * whatever its outcome.
 */
using System;
using System.Threading;
using LanviRo.Desktop.Controllers;
using LanviRo.Desktop.Interfaces;
using LanviRo.Infrastructure;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using LanviRo.Services;
using LanviRo.Services.Statistics;
using Solbenex.Components.Common;
using Solbenex.Repository;

namespace LanviRo.Desktop.Command
{
	public class SubscribePodcastCommand : CancelableCommandBase
	{
		private readonly Uri podcastUri;
		private readonly IPodcastModel podcastModel;

		public static void SimpleSubscribe(string url)
		{
			// The media library is cast to the podcast model, and the URL is parsed on the calling
			// thread, so an invalid string throws here before any work is queued. The subscription
			// itself then runs on a thread-pool thread.
			IPodcastModel podcastModel = (IPodcastModel)DtModel.Instance.MediaLibrary;
			SubscribePodcastCommand subscribePodcastCommand = new SubscribePodcastCommand(new Uri(url), podcastModel);
			ThreadPool.QueueUserWorkItem(state => subscribePodcastCommand.Execute());
		}

		public SubscriptionStatus SubscriptionStatus { get; private set; }

		internal SubscribePodcastCommand(Uri podcastUri, IPodcastModel podcastModel)
		{
			this.podcastUri = podcastUri;
			this.podcastModel = podcastModel;
		}

		protected override void ExecuteCommand()
		{
			SubscriptionStatus = podcastModel.Subscribe(podcastUri);
			if (SubscriptionStatus == SubscriptionStatus.Subscribed)
			{
				IPodcast podcast = podcastModel.GetPodcastByUri(podcastUri);
				if (podcast != null)
				{
					DTInject.Kernel.Get<SidebarLibraryController>().SelectPodcastNode(podcast.Id);
				}
			}

            // Statistics errors are logged and swallowed, so they never fail the subscription.
            try
            {
                PodcastSubscriptionAction action = new PodcastSubscriptionAction();
                action.Occured = DateTime.Now;
                action.Url = podcastUri.AbsoluteUri;
                StatisticsManager.PostAction(action);
            }
            catch (Exception ex)
            {
                ErrorLog.Default.WriteError(ex, "Podcast Subscribe Statistics Call");
            }
		}
	}
}
