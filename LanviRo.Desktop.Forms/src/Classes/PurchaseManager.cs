/*
 * Follows store purchases from the purchase step through the download of each track and reports
 * their state through two events. It listens to the shared ActivityController's download events
 * and ignores any download that is not an AmazonMP3 import. Single tracks are reported through
 * DownloadProgress by id. Albums registered with StartAlbumDownload are kept in albumSongCounts by
 * ASIN, and each finished track bumps the album's completed count and raises
 * AlbumDownloadProgress. Completed downloads are also added to a purchases playlist whose id is
 * kept in user preferences.
 */
using System;
using System.Collections.Generic;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;
using Solbenex.Repository;
using LanviRo.Desktop.Command;
using LanviRo.Desktop.Controllers;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Importers;
using LanviRo.Infrastructure.Themes;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using LanviRo.Services.Statistics;
using PlaylistType = LanviRo.Services.Statistics.PlaylistType;

namespace LanviRo.Desktop.Classes
{
	public class PurchaseManager
	{
		/// <summary>
		/// Both events start with an empty delegate, so they can be raised without a null check
		/// even when nobody subscribes.
		/// </summary>
		public event EventHandler<PurchaseDownloadEventArgs> DownloadProgress = delegate { };
		public event EventHandler<AlbumPurchaseEventArgs> AlbumDownloadProgress = delegate { };
		readonly IPersistentMediaLibraryModel libraryModel;
		readonly IUserPreferencesModel preferencesModel;
		/// <summary>
		/// An entry exists only after StartAlbumDownload and is never removed here. AlbumPurchase
		/// is a struct, since it is returned as AlbumPurchase?, so an entry has to be copied,
		/// changed and stored back.
		/// </summary>
		readonly IDictionary<string, AlbumPurchase> albumSongCounts = new Dictionary<string, AlbumPurchase>();
		readonly ActivityController activityController;

		public PurchaseManager()
		{
			libraryModel = DtModel.Instance.MediaLibrary;
			preferencesModel = DtModel.Instance.UserPreferences;
			activityController = DTInject.Kernel.Get<ActivityController>();
			activityController.Canceled += mediaDownload_Canceled;
			activityController.Completed += mediaDownload_Completed;
			activityController.Error += mediaDownload_Error;
			activityController.ProgressChanged += mediaDownload_ProgressChanged;
		}

		void mediaDownload_ProgressChanged(object sender, MediaDownloadProgressChangedEventArgs e)
		{
			if (!IsPurchaseDownload(e.MediaDownload))
			{
				return;
			}
			string assetId = e.MediaDownload.DownloadItem.Media.ApplicationId;
			// Per-track percentages are dropped for ids registered as albums; album progress moves
			// only when a track finishes, in UpdateDownloadProgress.
			if (!string.IsNullOrEmpty(assetId) && !albumSongCounts.ContainsKey(assetId))
			{
				DownloadProgress(this, new PurchaseDownloadEventArgs(assetId, e.ProgressPercentage));
			}
		}

		static bool IsPurchaseDownload(IMediaDownload mediaDownload)
		{
			// Media must be non-null and the import kind AmazonMP3; other downloads on the same
			// controller pass through untouched.
			return mediaDownload.DownloadItem.Media != null && mediaDownload.ImportInfo.ImportKind == ImportKind.AmazonMP3;
		}

		void mediaDownload_Error(object sender, MediaDownloadEventArgs e)
		{
			if (IsPurchaseDownload(e.MediaDownload))
			{
				UpdateDownloadProgress((IMediaDownload)sender, PurchaseTransactionState.ErrorOccurred);
			}
		}

		void mediaDownload_Completed(object sender, MediaDownloadEventArgs e)
		{
			if (IsPurchaseDownload(e.MediaDownload))
			{
				IMedia media = e.MediaDownload.DownloadItem.Media;
				// The song joins the purchases playlist before the Completed report, so listeners
				// see it already there.
				AddSong(media);
				UpdateDownloadProgress(e.MediaDownload, PurchaseTransactionState.Completed);
			}
		}

		void mediaDownload_Canceled(object sender, MediaDownloadEventArgs e)
		{
			if (IsPurchaseDownload(e.MediaDownload))
			{
				// A canceled download is reported as ErrorOccurred, since no separate canceled
				// state is sent.
				UpdateDownloadProgress(e.MediaDownload, PurchaseTransactionState.ErrorOccurred);
			}
		}

		void UpdateDownloadProgress(IMediaDownload mediaDownload, PurchaseTransactionState transactionState)
		{
			if (mediaDownload.DownloadItem.Media == null)
			{
				return;
			}
			string assetId = mediaDownload.DownloadItem.Media.ApplicationId;
			if (string.IsNullOrEmpty(assetId))
			{
				return;
			}
			// For an album, each finishing track adds one to CompletedDownloadsCount whatever
			// transactionState is. Example: a 10-track album after 3 completed tracks and 1 failed
			// track reports 4.
			if (albumSongCounts.ContainsKey(assetId))
			{
				AlbumPurchase purchase = albumSongCounts[assetId];
				purchase.CompletedDownloadsCount = purchase.CompletedDownloadsCount + 1;
				albumSongCounts[assetId] = purchase;
				AlbumDownloadProgress(this, new AlbumPurchaseEventArgs(purchase));
			}
			else
			{
				DownloadProgress(this, new PurchaseDownloadEventArgs(assetId, transactionState));
			}
		}

		public void DownloadTrack(string trackId, XspfTrack track)
		{
			// A track whose media type comes back Unknown is logged and skipped, and no progress
			// event is raised for it.
			MediaType mediaType = MetadataUtil.MediaTypeFromFile(track.Location.LocalPath);
			if (mediaType == MediaType.Unknown)
			{
				string message = Resources.DownloadTrackErrorMessage + "\n" + track;
				DTInject.Kernel.Get<IErrorLog>().WriteMessage(message);
				return;
			}
			var downloadCommand = new PrepareStoreDownloadCommand(activityController, track, mediaType, trackId);
			downloadCommand.CommandError += OnPrepareDownloadCommandError;
			// The command runs on a thread pool thread, and Downloading is reported at once
			// without waiting for it.
			System.Threading.ThreadPool.QueueUserWorkItem(state => downloadCommand.Execute());
			UpdatePurchase(trackId, PurchaseTransactionState.Downloading, true);
		}

		void OnPrepareDownloadCommandError(object sender, Infrastructure.ExceptionEventArgs e)
		{
			var downloadCommand = (PrepareStoreDownloadCommand)sender;
			downloadCommand.CommandError -= OnPrepareDownloadCommandError;
			DTInject.Kernel.Get<IErrorLog>().WriteMessage("PrepareStoreDownloadCommand.CommandError: " + e.Exception.Message);
			// A preparation failure is always reported as a track state, because isTrack is passed
			// as true even when the id is an album's ASIN.
			UpdatePurchase(downloadCommand.TrackId, PurchaseTransactionState.ErrorOccurred, true);
		}

		IPlaylist GetOrMakePurchasePlaylist()
		{
			IPlaylist plist = GetExistingPurchasePlaylist();
			if (plist == null)
			{
				// The new playlist's id is saved in preferences, so the next call finds it by that
				// id.
				plist = libraryModel.CreatePlaylist(Resources.MusicStorePurchasesPlaylistName, MediaCollectionType.Playlist);
				// Storing the new playlist's id is what lets GetExistingPurchasePlaylist find it
				// next time; without it, each call would create another playlist.
				preferencesModel.PurchasePlaylist = plist.Id;
				preferencesModel.SaveAndNotifyIfDirty();
			}
			return plist;
		}

		public IPlaylist GetExistingPurchasePlaylist()
		{
			string purchasePlaylistId = preferencesModel.PurchasePlaylist;
			if (!string.IsNullOrEmpty(purchasePlaylistId))
			{
				return libraryModel.GetPlaylist(purchasePlaylistId);
			}
			return null;
		}

		public void AddSong(IMedia song)
		{
			IPlaylist plist = GetOrMakePurchasePlaylist();
			// A song already in the playlist is neither added again nor posted to statistics.
			if (!plist.Media.Contains(song))
			{
				var purchaseAction = new PlaylistAddedItemsAction
				{
					Occured = DateTime.Now,
					FileCount = 1,
					PlaylistId = plist.Id,
					TotalCount = (plist.Media.Count + 1),
					PlaylistType = PlaylistType.Playlist,
				};
				StatisticsManager.PostAction(purchaseAction);
				plist.Media.Add(song);
				libraryModel.UpdatePlaylist(plist);
			}
		}

		public void UpdatePurchase(string storeItemId, PurchaseTransactionState transactionState, bool isTrack)
		{
			if (isTrack)
			{
				DownloadProgress(this, new PurchaseDownloadEventArgs(storeItemId, transactionState));
				return;
			}
			// Album states raised this way carry zero counts and leave albumSongCounts untouched.
			var albumPurchase = new AlbumPurchase(storeItemId, 0, 0, transactionState);
			AlbumDownloadProgress(this, new AlbumPurchaseEventArgs(albumPurchase));
		}

		public void StartAlbumDownload(ThemeManager.Album album, int trackCount)
		{
			const PurchaseTransactionState transactionState = PurchaseTransactionState.Downloading;
			AlbumPurchase albumPurchase = new AlbumPurchase(album.ASIN, 0, trackCount, transactionState);
			// Starting the same album again replaces its entry, so its completed count goes back
			// to zero.
			if (albumSongCounts.ContainsKey(album.ASIN))
			{
				albumSongCounts[album.ASIN] = albumPurchase;
			}
			else
			{
				albumSongCounts.Add(album.ASIN, albumPurchase);
			}
			AlbumDownloadProgress(this, new AlbumPurchaseEventArgs(albumPurchase));
		}

		public AlbumPurchase? GetAlbumPurchase(string asin)
		{
			if (albumSongCounts.ContainsKey(asin))
			{
				return albumSongCounts[asin];
			}
			return null;
		}
	}

	public class PurchaseDownloadEventArgs : EventArgs
	{
		public TrackPurchase Purchase { get; private set; }

		public PurchaseDownloadEventArgs(string trackId, PurchaseTransactionState state)
		{
			Purchase = new TrackPurchase(trackId, state);
		}

		public PurchaseDownloadEventArgs(string trackId, int downloadProgress)
		{
			Purchase = new TrackPurchase(trackId, downloadProgress);
		}

	}

	public class AlbumPurchaseEventArgs : EventArgs
	{
		public AlbumPurchase Purchase { get; private set; }

		public AlbumPurchaseEventArgs(AlbumPurchase purchase)
		{
			Purchase = purchase;
		}
	}
}
