/*
 * Keeps podcast subscriptions current as a repeating background command, working through a queue
 * of podcasts and a queue of pending subscription changes. Library change callbacks, manual update
 * requests and unsubscribe requests append changes, then ask for an immediate run. Each run either
 * takes the whole subscription list or, if changes are pending, applies just those changes to the
 * work queue. It then refreshes each queued podcast, downloading missing episodes and erasing ones
 * the preferences reject. Between podcasts, newly arrived changes are applied, so deletions and
 * unsubscribes take effect mid-run. The preference that disables automatic processing is honoured
 * unless ManualExecution is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanviRo.Desktop.Classes;
using LanviRo.Infrastructure;
using Solbenex.Repository;
using Solbenex.Components.Common;
using LanviRo.Model.Interfaces;
using System.Globalization;
using Ninject;

namespace LanviRo.Desktop.Command
{
	class SubscriptionRoboterCommand:RepeatableCommandBase, IMediaChangeListener
	{
		#region private
		enum SubscriptionChangeEvent { New, Updated, Deleted, Unsubscribe };
		class SubscriptionChange : IComparable<SubscriptionChange>
		{
			public SubscriptionChangeEvent ChangeEvent { get; private set; }
			public IPodcast Podcast { get; set; }

			public SubscriptionChange(IPodcast podcast, SubscriptionChangeEvent changeEvent)
			{
				this.ChangeEvent = changeEvent;
				this.Podcast = podcast;
			}
			#region IComparable<SubscriptionChange> Members

			/// <summary>
			/// Podcast order applies only when both changes carry the same event kind.
			/// </summary>
			public int CompareTo(SubscriptionChange other)
			{
				return this.ChangeEvent != other.ChangeEvent ? -1 : Podcast.CompareTo(other.Podcast);
			}

			#endregion
		}

		/// <summary>
		/// Carries the per-request choice of whether episode files are removed along with the
		/// subscription.
		/// </summary>
		class UnsubscribeChange : SubscriptionChange
		{
			public bool DeleteEpisodeFiles { get; private set; }
			public UnsubscribeChange(IPodcast podcast, SubscriptionChangeEvent changeEvent, bool deleteEpisodeFiles) : base(podcast, changeEvent)
			{
				this.DeleteEpisodeFiles = deleteEpisodeFiles;
			}
		}

		/// <summary>
		/// Bit mask tested against PreferencesSaved dirty items to detect a change to the automatic
		/// subscription download setting.
		/// </summary>
		private const long DisableAutoSubscriptionDownloadFlag = 0x400000000L;

		#endregion

		private readonly IPodcastModel podcastModel;
		private readonly PodcastDownloader downloader;
		private readonly IUserPreferencesModel prefModel;
		public event EventHandler<UnsubscribeEventArgs> FailedToUnsubscribe = (d, e) => { };

		public bool ManualExecution { get; set; }

		private readonly MissingEpisodesByPrefUpdater missingEpisodesUpdater = new MissingEpisodesByPrefUpdater();
		private readonly EraseEpisodesByPrefUpdater eraseEpisodesUpdater = new EraseEpisodesByPrefUpdater();
		/// <summary>
		/// Work queue of podcasts still to refresh in the current run; guarded by its own lock and
		/// only touched under it.
		/// </summary>
		private readonly SinglyLinkedList<IPodcast> podcasts = new SinglyLinkedList<IPodcast>();
		/// <summary>
		/// Pending changes fed by callbacks and public requests, drained by
		/// ProcessSubscriptionChanges; guarded by its own lock.
		/// </summary>
		private readonly SinglyLinkedList<SubscriptionChange> podcastChanges = new SinglyLinkedList<SubscriptionChange>();

		internal SubscriptionRoboterCommand(TimeSpan interval, TimeSpan initialDelay, IPodcastModel podcastModel
																		, PodcastDownloader downloader, IUserPreferencesModel prefModel)
			:base(interval, initialDelay)
		{
			this.podcastModel = podcastModel;
			((IPersistentMediaLibraryModel)this.podcastModel).RegisterChangeListener(this);
			this.downloader = downloader;
			this.prefModel = prefModel;
			this.prefModel.PreferencesSaved += new EventHandler<PreferencesSavedEventArgs>(preferencesModel_PreferencesSaved);
		}

		/// <summary>
		/// Reacts only when the saved preferences include the auto-download setting; re-enabling
		/// clears ManualExecution and starts a run at once if the command is running.
		/// </summary>
		void preferencesModel_PreferencesSaved(object sender, PreferencesSavedEventArgs e)
		{
			if ((e.DirtyItems & DisableAutoSubscriptionDownloadFlag) != 0)
			{
				if (!this.prefModel.DisableAutoSubscriptionDownload)
				{
					this.ManualExecution = false;
					if (this.IsRunning()) this.ExecuteNow();
					DTInject.Kernel.Get<IErrorLog>().WriteMessage("Enabled automatic subscription processing!");
				}
				else
				{
					DTInject.Kernel.Get<IErrorLog>().WriteMessage("Disabled automatic subscription processing!");
				}
			}
		}

		/// <summary>
		/// Locks are taken podcasts first, then podcastChanges; other methods here take only
		/// podcastChanges, so no opposite nesting occurs. Example: ManualUpdate with podcast A and
		/// an empty work queue queues Updated A, so this run refreshes only A rather than every
		/// subscription.
		/// </summary>
		protected override void ExecuteCommand()
		{
			if (this.prefModel.DisableAutoSubscriptionDownload && !this.ManualExecution) return;

			lock (this.podcasts)
			{
				lock (this.podcastChanges)
				{
					PlaylistCollection playlists = podcastModel.GetAllSubscriptions(null);
					if (podcastChanges.Size > 0)
					{
						// Queued changes may hold stale podcast objects, so they are swapped for
						// the freshly loaded instances before being applied.
						UpdateSubscriptionChangesWith(playlists);
						ProcessSubscriptionChanges();
					}
					else
					{
						foreach (IPlaylist p in playlists) podcasts.Append((IPodcast)p);
					}
				}
				// A stop request leaves unprocessed podcasts in the queue, and ManualExecution
				// stays set.
				if (this.ShouldStopExecuting()) return;
				while (podcasts.Size > 0)
				{
					IPodcast p = podcasts.Decollate();
					this.UpdateSubscription(p, true);
					if (this.ShouldStopExecuting()) return;

					// Changes that arrived during the last refresh are applied before the next
					// podcast is taken, so a podcast deleted meanwhile is dropped from the queue.
					lock (this.podcastChanges)
						this.ProcessSubscriptionChanges();
				}

				this.ManualExecution = false;
			}
		}

		public void ManualUpdate(IList<IPodcast> podcastsToUpdate)
		{
			lock (podcastChanges)
			{
				foreach (IPodcast p in podcastsToUpdate)
					podcastChanges.Append(new SubscriptionChange(p, SubscriptionChangeEvent.Updated));
			}
			ManualUpdate();
		}

		public void ManualUpdate()
		{
			this.ManualExecution = true;
			if (this.IsRunning()) this.ExecuteNow();
		}

		public void Unsubscribe(IList<IPodcast> subscriptions, bool deleteEpisodeFiles)
		{
			lock (this.podcastChanges)
			{
				foreach (IPodcast p in subscriptions)
					this.podcastChanges.Append(new UnsubscribeChange(p, SubscriptionChangeEvent.Unsubscribe, deleteEpisodeFiles));
			}
			this.ManualUpdate();
		}

		/// <summary>
		/// With updateFromSource the podcast is refreshed and then reloaded by Id so later steps
		/// see the persisted state; if the reload finds nothing, the passed object is used. Any
		/// exception is logged with name and Id and swallowed, so one failing podcast does not end
		/// the run.
		/// </summary>
		private void UpdateSubscription(IPodcast podcast, bool updateFromSource)
		{
			try
			{
				if (updateFromSource)
				{
					podcastModel.UpdateSubscription(podcast,updateFromSource);
					IPodcast podcastFromDb = ((IPersistentMediaLibraryModel)podcastModel).GetPlaylist(podcast.Id) as IPodcast;
					if (podcastFromDb != null) podcast = podcastFromDb;
				}

				if (this.ShouldStopExecuting()) return;

				if (podcast.SubscriptionPreference.Enabled)
				{
					// Erasing runs before the missing-episode scan; each missing episode is
					// persisted before its download starts.
					podcast.AcceptUpdate(eraseEpisodesUpdater);
					podcast.AcceptUpdate(missingEpisodesUpdater);
					foreach (IPodcastMedia episode in this.missingEpisodesUpdater.MissingEpisodes)
					{
						ErrorLog.Default.Trace(
							String.Format(CultureInfo.InvariantCulture
														, "Attempting to persist updates to {0} from podcast '{1}'"
														, episode, podcast.Name));
						((IPersistentMediaLibraryModel)this.podcastModel).Update(episode, false);
						downloader.StartDownload(episode, podcast);
					}
				}
				if (podcast.SubscriptionPreference.IsDirty)
				{
					// The dirty flag is cleared before saving; UpdatedPlaylist ignores podcasts
					// that are not dirty, so a notification raised by this save would not queue it
					// again.
					podcast.SubscriptionPreference.IsDirty = false;
					podcastModel.UpdateSubscription(podcast, false);
				}
			}
			catch (Exception x)
			{
				ErrorLog.Default.WriteError(x,
					String.Format(CultureInfo.InvariantCulture
						, "Unable to update podcast '{0}' (Id: {1})", podcast.Name, podcast.Id));
			}
		}

		/// <summary>
		/// Drains every pending change. Deleted removes from the work queue, New appends, and
		/// Updated removes then appends, moving the podcast to the end without a duplicate.
		/// Unsubscribe requests are collected and handled after the drain. Each one is removed from
		/// the work queue and unsubscribed in the model, raising FailedToUnsubscribe with the
		/// podcast Id when the model returns false.
		/// </summary>
		private void ProcessSubscriptionChanges()
		{
			IList<UnsubscribeChange> failedUnsubscribes = new List<UnsubscribeChange>();

			for (SubscriptionChange change = podcastChanges.Decollate(); change != null; change = podcastChanges.Decollate())
			{
				switch (change.ChangeEvent)
				{
					case SubscriptionChangeEvent.Deleted:
						podcasts.Remove(change.Podcast);
						break;
					case SubscriptionChangeEvent.New:
						podcasts.Append(change.Podcast);
						break;
					case SubscriptionChangeEvent.Updated:
						podcasts.Remove(change.Podcast);
						podcasts.Append(change.Podcast);
						break;
					case SubscriptionChangeEvent.Unsubscribe:
						failedUnsubscribes.Add((UnsubscribeChange)change);
						break;
				}
			}
			foreach (UnsubscribeChange change in failedUnsubscribes)
			{
				this.podcasts.Remove(change.Podcast);
				if (!this.podcastModel.Unsubscribe(change.Podcast, change.DeleteEpisodeFiles))
					this.FailedToUnsubscribe(this, new UnsubscribeEventArgs(change.Podcast.Id));
			}
		}

		/// <summary>
		/// Changes whose Id is absent from the fresh list, such as deleted podcasts, keep their
		/// original object.
		/// </summary>
		private void UpdateSubscriptionChangesWith(PlaylistCollection playlists)
		{
			for (Node<SubscriptionChange> node = podcastChanges.Head; node != null; node = node.NextNode)
			{
				string id = node.NodeValue.Podcast.Id;
				if (playlists.ContainsKey(id))
				{
					node.NodeValue.Podcast = playlists[id] as IPodcast;
				}
			}
		}

		#region IMediaChangeListener Members

		/// <summary>
		/// The three media callbacks are required by the listener interface and do nothing; only
		/// playlist events affect subscriptions.
		/// </summary>
		public void CreatedMedia(IMedia media, LoadingState loadingState)
		{
		}

		public void UpdatedMedia(IMedia media, LoadingState loadingState)
		{
		}

		public void DeletedMedia(IMedia media, LoadingState loadingState)
		{
		}

		/// <summary>
		/// Every playlist callback ignores events while stopped or stopping, and ignores playlists
		/// that are not podcasts.
		/// </summary>
		public void CreatedPlaylist(IPlaylist playlist, LoadingState loadingState)
		{
			if (this.Status == RepeatableCommandStatus.Stopped ||
				this.ShouldStopExecuting() || !(playlist is IPodcast)) return;
			lock (this.podcastChanges)
				podcastChanges.Append(new SubscriptionChange((IPodcast)playlist, SubscriptionChangeEvent.New));
			if (this.IsRunning()) this.ExecuteNow();
		}

		/// <summary>
		/// Only podcasts whose subscription preference is dirty are queued, so ordinary playlist
		/// edits do not trigger a run.
		/// </summary>
		public void UpdatedPlaylist(IPlaylist playlist, LoadingState loadingState)
		{
			if (this.Status == RepeatableCommandStatus.Stopped ||
				this.ShouldStopExecuting() || !(playlist is IPodcast)) return;
			IPodcast podcast = (IPodcast)playlist;
			if (!podcast.SubscriptionPreference.IsDirty) return;
			lock (this.podcastChanges)
				podcastChanges.Append(new SubscriptionChange(podcast, SubscriptionChangeEvent.Updated));
			if (this.IsRunning()) this.ExecuteNow();
		}

		/// <summary>
		/// A deletion is queued only while a run is executing, when the podcast may still be in the
		/// work queue; no immediate run is requested.
		/// </summary>
		public void DeletedPlaylist(IPlaylist playlist, LoadingState loadingState)
		{
			if (this.Status == RepeatableCommandStatus.Stopped ||
				this.ShouldStopExecuting() || !(playlist is IPodcast)) return;
			if (this.Status == RepeatableCommandStatus.Executing)
			{
				lock (this.podcastChanges)
					podcastChanges.Append(new SubscriptionChange((IPodcast)playlist, SubscriptionChangeEvent.Deleted));
			}
		}

		#endregion

	}
}
