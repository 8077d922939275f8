using System;
using System.Threading;
using Solbenex.Components.Common;
using Solbenex.Repository;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Interfaces;
using LanviRo.Desktop.Themes;
using LanviRo.Infrastructure;
using LanviRo.Model.Implementation;
using LanviRo.Model.Interfaces;
using LanviRo.Services.Statistics;
using Ninject.Core;


namespace LanviRo.Desktop.Controllers
{
	/// <summary>
	/// A controller that would notice various things happening and posts statistics about it.
	/// </summary>
	class StatisticsObserver : DisposableBase, IController, IMediaChangeListener, IImportInfoChangeListener
	{
		/// <summary>
		/// The media library model comes from the DtModel singleton rather than from injection; the
		/// other collaborators arrive through the constructor.
		/// </summary>
		readonly IDeviceModel deviceModel;
		readonly SyncExecutor syncExecutor;
		readonly IPersistentMediaLibraryModel persistentMediaLibraryModel;
		readonly IContainer container;
		readonly IPlaybackNotifier pictureViewController;

		// Once the library has loaded, and whenever media changes, a 30 sec timer is started - each time things change the timer restarts.
		// if 30 secs pass with no chnage, the library_size action is sent (number of songs on change).

		// The reason we wait is because we don't want to overwhelm people with stats. Waiting lets us collect library size
		// without attaching it to each action sent up and saves one per action (constant at that).
		private const int ResetLibraryChangedTimeout = 30000;
		/// <summary>
		/// Null whenever no library size report is pending. The first change creates it and its own
		/// callback disposes it, so each quiet period of 30000 ms yields at most one report.
		/// </summary>
		private Timer timer;
		/// <summary>
		/// Guards creating, rescheduling and disposing the timer, because change notifications and
		/// the timer callback run on different threads.
		/// </summary>
		private readonly object mediaChangedEventLock = new object();

		[Inject]
		public StatisticsObserver(IContainer container, IDeviceModel deviceModel, SyncExecutor syncExecutor, PictureViewController pictureViewController)
		{
			this.deviceModel = deviceModel;
			this.syncExecutor = syncExecutor;
			// Read from the DtModel singleton rather than injected.
			persistentMediaLibraryModel = DtModel.Instance.MediaLibrary;
			this.container = container;
			// Held as IPlaybackNotifier; only its MediaGroupPlayed event is used.
			this.pictureViewController = pictureViewController;
		}

		public void Start()
		{
			// Subscriptions happen here and not in the constructor, so nothing is reported until
			// Start is called.
			RegisterEvents();

			container.Get<ControllerManager>().Add(this);
		}

		public void Stop()
		{
			// Only unsubscribes. A library size timer that is already pending still fires and
			// sends one last report.
			UnRegisterEvents();
		}

		private void RegisterEvents()
		{
			// listen for device additions and syncs
			deviceModel.DeviceArrived += OnDeviceArrived;
			deviceModel.DeviceMounted += OnDeviceMounted;
			syncExecutor.SyncCompleted += OnSyncComplete;

			// listen for changes to media
			persistentMediaLibraryModel.RegisterChangeListener(this);
			// The library reaching Loaded starts the first quiet-period timer, so a library that
			// loads and never changes is still reported once.
			persistentMediaLibraryModel.LoadingStateChange += OnLoadingStateChange;

			// listen to media playing
			pictureViewController.MediaGroupPlayed += OnMediaGroupPlayed;
		}

		/// <summary>
		/// Every subscription made in RegisterEvents must be removed here, since the event sources
		/// hold this object through the delegates.
		/// </summary>
		private void UnRegisterEvents()
		{
			deviceModel.DeviceArrived -= OnDeviceArrived;
			deviceModel.DeviceMounted -= OnDeviceMounted;
			syncExecutor.SyncCompleted -= OnSyncComplete;

			persistentMediaLibraryModel.UnregisterChangeListener(this);
			persistentMediaLibraryModel.LoadingStateChange -= OnLoadingStateChange;

			pictureViewController.MediaGroupPlayed -= OnMediaGroupPlayed;
		}

		/// <summary>
		/// Let's know if a group of media I be played.
		/// </summary>
		private static void OnMediaGroupPlayed(object sender, MediaGroupPlayedEventArgs e)
		{
			OnMediaGroupPlayed(e.MediaType);			
		}

		/// <summary>
		/// Let's know if a group of media I be played.
		/// </summary>
		private static void OnMediaGroupPlayed(MediaType mediaType)
		{
			// Only audio, image and video plays are reported. For any other type, send is false
			// and the Image placeholder is never posted.
			bool send = true;
			MediaPlayedType type;

			switch (mediaType)
			{
				case MediaType.Audio:
					type = MediaPlayedType.Audio;
					break;
				case MediaType.Image:
					type = MediaPlayedType.Image;
					break;
				case MediaType.Video:
					type = MediaPlayedType.Video;
					break;
				default:
					type = MediaPlayedType.Image;
					send = false;
					break;
			}

			if (send)
			{
				MediaPlayedAction mediaPlayed = new MediaPlayedAction{MediaType = type, Occured = DateTime.Now};
				StatisticsManager.PostAction(mediaPlayed);			
			}
		}

		/// <summary>
		/// When a sync occures, send it up.
		/// </summary>
		private static void OnSyncComplete(object sender, SyncResultEventArgs e)
		{
			// A null argument or device sends nothing. DragDropSync picks DeviceDNDAction over
			// DeviceSyncedAction; both carry the same device fields and file counts.
			if (e != null && e.Device != null)
			{
				if (e.DragDropSync)
				{
					// DeviceName is "Manufacturer Model" joined by a space when device information
					// exists, else the device name. AdapterId is the lowercased guid, or empty
					// when the adapter or guid is missing. PID and VID are null without USB info.
					DeviceDNDAction sync = new DeviceDNDAction
					{
						Occured = DateTime.Now,
						DeviceName = e.Device.DeviceInformation != null ? string.Format("{0} {1}", e.Device.DeviceInformation.Manufacturer, e.Device.DeviceInformation.Model) : e.Device.Name,
						AdapterId = e.Device.Adapter != null ? (e.Device.Adapter.Guid != null ? e.Device.Adapter.Guid.ToLower() : "") : "",
						ProductId = (e.Device.UsbInfo != null) ? e.Device.UsbInfo.PID : null,
						VenderId = (e.Device.UsbInfo != null) ? e.Device.UsbInfo.VID : null,
						AudioFileCount = e.AudioCount,
						ImageFileCount = e.ImageCount,
						VideoFileCount = e.VideoCount
					};

					StatisticsManager.PostAction(sync);
				}
				else
				{
					DeviceSyncedAction sync = new DeviceSyncedAction
					                          	{
					                          		Occured = DateTime.Now,
					                          		DeviceName = e.Device.DeviceInformation != null ? string.Format("{0} {1}", e.Device.DeviceInformation.Manufacturer, e.Device.DeviceInformation.Model) : e.Device.Name,
					                          		AdapterId = e.Device.Adapter != null ? (e.Device.Adapter.Guid != null ? e.Device.Adapter.Guid.ToLower() : "") : "",
					                          		ProductId = (e.Device.UsbInfo != null) ? e.Device.UsbInfo.PID : null,
					                          		VenderId = (e.Device.UsbInfo != null) ? e.Device.UsbInfo.VID : null,
					                          		AudioFileCount = e.AudioCount,
					                          		ImageFileCount = e.ImageCount,
					                          		VideoFileCount = e.VideoCount
					                          	};

					StatisticsManager.PostAction(sync);
				}
			}
		}

		/// <summary>
		/// Whenever a device is mounted the mount event is sent.
		/// </summary>
		private static void OnDeviceMounted(object sender, DeviceEventArgs e)
		{
			// A mount counts only when the device is present.
			if (e != null && e.Device != null && e.Device.Present)
			{
				DeviceMountedAction mount = new DeviceMountedAction
				                            	{
				                            		Occured = DateTime.Now,
				                            		DeviceName = e.Device.DeviceInformation != null ? e.Device.DeviceInformation.Manufacturer + " " + e.Device.DeviceInformation.Model : e.Device.Name,
				                            		AdapterId = e.Device.Adapter != null ? (e.Device.Adapter.Guid != null ? e.Device.Adapter.Guid.ToLower() : "") : "",
				                            		ProductId = (e.Device.UsbInfo != null) ? e.Device.UsbInfo.PID : null,
				                            		VenderId = (e.Device.UsbInfo != null) ? e.Device.UsbInfo.VID : null
				                            	};

				StatisticsManager.PostAction(mount);
			}
		}

		/// <summary>
		/// When the first device is added we send a mount action.
		/// When the device is not present yet, and we show instructions we send the device instructions action. 
		/// </summary>
		private static void OnDeviceArrived(object sender, DeviceEventArgs e)
		{
			// A device that arrives present is reported as a mount, the same as OnDeviceMounted.
			if (e != null && e.Device != null)
			{
				// present, send a mount action
				if (e.Device.Present)
				{
					DeviceMountedAction mount = new DeviceMountedAction
					                            	{
					                            		Occured = DateTime.Now,
					                            		DeviceName = e.Device.DeviceInformation != null ? e.Device.DeviceInformation.Manufacturer + " " + e.Device.DeviceInformation.Model : e.Device.Name,
					                            		AdapterId = e.Device.Adapter != null ? (e.Device.Adapter.Guid != null ? e.Device.Adapter.Guid.ToLower() : "") : "",
					                            		ProductId = (e.Device.UsbInfo != null) ? e.Device.UsbInfo.PID : null,
					                            		VenderId = (e.Device.UsbInfo != null) ? e.Device.UsbInfo.VID : null
					                            	};

					StatisticsManager.PostAction(mount);
				}
				else
				{
					// A device that is not yet present is reported only when the theme shows
					// device instructions.
					if (ThemeManager.Instance.GetBoolean("ShowDeviceInstructions") == true)
					{
						DeviceInstructionsAction instructions = new DeviceInstructionsAction
						                                        	{
						                                        		Occured = DateTime.Now,
						                                        		DeviceName = e.Device.DeviceInformation != null ? e.Device.DeviceInformation.Manufacturer + " " + e.Device.DeviceInformation.Model : e.Device.Name,
						                                        		AdapterId = e.Device.Adapter != null ? (e.Device.Adapter.Guid != null ? e.Device.Adapter.Guid.ToLower() : "") : "",
						                                        		ProductId = (e.Device.UsbInfo != null) ? e.Device.UsbInfo.PID : null,
						                                        		VenderId = (e.Device.UsbInfo != null) ? e.Device.UsbInfo.VID : null
						                                        	};

						StatisticsManager.PostAction(instructions);
					}
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Unsubscribes whatever the disposing flag is. Removing a delegate that is not
			// attached has no effect, so running after Stop is harmless for the events.
			UnRegisterEvents();
		}

		#region Pass Media Changed to timer

		/// <summary>
		/// Will call SendLibrarySizeAction unless the timer is restarted
		/// </summary>
		private void ResetLibraryChangedTimer()
		{
			lock (mediaChangedEventLock)
			{
				if (timer != null)
				{
					// A due time with an Infinite period makes the timer one-shot. Each change
					// pushes the report 30000 ms later: changes at 0 s and 20 s give a single
					// report at 50 s.
					timer.Change(ResetLibraryChangedTimeout, System.Threading.Timeout.Infinite);
				}
				else
				{
					timer = new Timer(MediaChangedEvent, null, ResetLibraryChangedTimeout, System.Threading.Timeout.Infinite);
				}
			}
		}

		/// <summary>
		/// Once the timer is called we send the count of the library.
		/// </summary>
		private void MediaChangedEvent(object data)
		{
			// The timer is cleared under the lock so that the next change creates a fresh one.
			// Counting happens outside the lock, so change notifications do not wait on it.
			lock (mediaChangedEventLock)
			{
				if (timer != null)
				{
					timer.Dispose();
					timer = null;
				}
			}

			// A change arriving while this count runs starts a new timer and leads to another
			// report.
			SendLibrarySizeAction();
		}

		#endregion

		/// <summary>
		/// Count and send info about the library
		/// </summary>
		private void SendLibrarySizeAction()
		{
			int audioFiles, videoFiles, imageFiles;

			// Counts are taken when the report is sent, not when the change happened.
			persistentMediaLibraryModel.CountMediaTypes(out audioFiles, out videoFiles, out imageFiles);

			// FileCount is the sum of the three counts, and podcasts are always sent as 0; for
			// example 100 audio, 20 video and 5 image files give 125.
			LogLibrarySizeAction action = new LogLibrarySizeAction
			                              	{
												Occured = DateTime.Now,
			                              		ImageFileCount = imageFiles,
			                              		AudioFileCount = audioFiles,
			                              		VideoFileCount = videoFiles,
			                              		FileCount = imageFiles + audioFiles + videoFiles,
			                              		PodcastFileCount = 0
			                              	};
			StatisticsManager.PostAction(action);
		}

		/// <summary>
		/// Watch for changes to the media library to reset the timer
		/// </summary>
		private void OnLoadingStateChange(object sender, LoadingStateEventArgs e)
		{
			if (e != null && e.LoadingState == LoadingState.Done)
			{
				ResetLibraryChangedTimer();
			}
		}
		/// <summary>
		/// Watch for changes to the media library to reset the timer
		/// </summary>
		void IMediaChangeListener.CreatedMedia(IMedia media, LoadingState loadingState)
		{
			// Only changes made while the library is Loaded restart the timer. Changes during
			// loading are covered by the Loaded state change.
			if (loadingState == LoadingState.Done)
			{
				ResetLibraryChangedTimer();
			}
		}

		/// <summary>
		/// Watch for changes to the media library to reset the timer
		/// </summary>
		void IMediaChangeListener.UpdatedMedia(IMedia media, LoadingState loadingState)
		{
			if (loadingState == LoadingState.Done)
			{
				ResetLibraryChangedTimer();
			}
		}

		/// <summary>
		/// Watch for changes to the media library to reset the timer
		/// </summary>
		void IMediaChangeListener.DeletedMedia(IMedia media, LoadingState loadingState)
		{
			if (loadingState == LoadingState.Done)
			{
				ResetLibraryChangedTimer();
			}
		}

		/// <summary>
		/// Watch for changes to the media library to see if we need to send the 
		/// playlist action.
		/// </summary>
		void IMediaChangeListener.CreatedPlaylist(IPlaylist playlist, LoadingState loadingState)
		{
			// Nothing is sent for a null playlist or while the library is still loading.
			if (loadingState == LoadingState.Done && playlist != null)
			{
				PlaylistCreatedAction action = new PlaylistCreatedAction {Occured = DateTime.Now, PlaylistId = playlist.Id};

				StatisticsManager.PostAction(action);
			}
		}
		
		void IMediaChangeListener.UpdatedPlaylist(IPlaylist playlist, LoadingState loadingState)
		{
			
		}

		/// <summary>
		/// Watch for changes to the media library to see if we need to send the 
		/// playlist action. 
		/// </summary>
		void IMediaChangeListener.DeletedPlaylist(IPlaylist playlist, LoadingState loadingState)
		{
			// FileCount falls back to 0 when the playlist has no media list.
			if (loadingState == LoadingState.Done && playlist != null)
			{
				PlaylistDeletedAction action = new PlaylistDeletedAction
				                               	{
				                               		Occured = DateTime.Now,
				                               		PlaylistId = playlist.Id,
				                               		FileCount = (playlist.Media != null) ? playlist.Media.Count : 0
				                               	};

				StatisticsManager.PostAction(action);
			}
		}

		public void CreatedImportInfo(IImportInfo importInfo)
		{
			
		}

		public void UpdatedImportInfo(IImportInfo importInfo)
		{
			
		}

		public void DeletedImportInfo(IImportInfo importInfo)
		{

		}
	}
}
