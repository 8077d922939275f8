/*
 * Declares the SyncTab values and a device sync screen. Pictures, music, videos and subscriptions
 * each get a tab-enabled flag, a setting-enabled flag, an options-shown flag and a sync-all flag.
 * Each also gets a playlist tree that is loaded, checked by id, cleared and read back as selected
 * items. All but subscriptions also take a list of encode profiles with the chosen profile's guid,
 * while subscriptions add an episode filter that can be enabled, checked and given an option. User
 * actions such as Synchronize, tab changes, option changes and profile choice are raised as
 * events. Progress, device confirmation and the media selector panel are exposed as sub-views.
 */
using System;
using System.Collections.Generic;
using Solbenex.Components.DeviceAdapters;
using LanviRo.Model.Interfaces;
using Solbenex.Components.Common;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Views;

namespace LanviRo.Desktop.Interfaces
{
	/// <summary>
	/// Names the sync screen's tabs: a general page and one per media type, plus None.
	/// </summary>
	public enum SyncTab
	{
		None,
		
		General,
		
		Music,
		
		Videos,
		
		Pictures,
		
		Subscriptions
	}
	
	public interface ISyncDeviceView
	{
		bool PicturesTabEnabled { get; set; }

		bool MusicTabEnabled { get; set; }

		bool VideoTabEnabled { get; set; }

		bool SubscriptionsTabEnabled { get; set; }

		bool PictureSettingEnabled { get; set; }

		bool MusicSettingEnabled { get; set; }

		bool VideoSettingEnabled { get; set; }

		bool SubscriptionSettingEnabled { get; set; }

		/// <summary>
		/// Import settings exist only for pictures, music and videos; subscriptions have no import
		/// flag.
		/// </summary>
		bool ImportPicturesSettingEnabled { get; set; }

		bool ImportMusicSettingEnabled { get; set; }

		bool ImportVideosSettingEnabled { get; set; }

        bool PictureOptionsShown { get; set; }

        bool MusicOptionsShown { get; set; }

        bool VideoOptionsShown { get; set; }

        bool SubscriptionsOptionsShown { get; set; }

		bool SyncAllPhotos { get; set; }

		bool SyncAllMusic { get; set; }

		bool SyncAllVideos { get; set; }

		bool SyncAllSubscriptions { get; set; }

        bool SyncButtonEnabled { get; set; }

		string ConnectedDeviceName { get; set; }

		object ConnectedDeviceImage { get; set; }

		IList<DeviceLibraryItem> SelectedPlayLists { get; }

		IList<DeviceLibraryItem> SelectedPicturePlaylists { get; }

		IList<DeviceLibraryItem> SelectedVideoPlaylists { get; }

		IList<DeviceLibraryItem> SelectedSubscriptionPlaylists { get; }

		/// <summary>
		/// Write-only: the holder can show or hide the feedback label but cannot read its state
		/// back.
		/// </summary>
		bool ShowDeviceFeedbackLabel
		{
			set;
		}

		event EventHandler ShowDeviceFeedbackDialog;

		event EventHandler ShowSyncResultsDialog;

		event EventHandler Synchronize;

		event EventHandler<EncodeProfileEventArgs> SelectEncodeProfile;

		event EventHandler ResetAdapterBinding;

		event EventHandler ActivateMode;

		event EventHandler<SyncOptionChangedEventArgs> SyncOptionChanged;

		event EventHandler<TabChangedEventArgs> TabChanged;

		ISyncProgressView ProgressView { get; }

		void EnableSyncSettings(bool enable);

		void ShowSyncResult(string resultMsg, bool addLink);

		void ClearSyncResult();

		void ShowGeneralTab();
		
		void ShowUnknownDeviceDialog();
		
		void HideUnknownDeviceDialog();

		bool EnableBindingReset { get; set; }

        IGenericDeviceConfirmationView DeviceConfirmationView {get;}

        IMediaSyncSelectorPanel MediaSyncSelectorPanel { get; }

		/// <summary>
		/// Chooses a tab from a MediaType plus an isSubscriptions flag rather than from a SyncTab
		/// value.
		/// </summary>
		void SelectTab(MediaType type, bool isSubscriptions);

		void LoadPicturePlaylists(IEnumerable<DeviceLibraryItem> items);

		void LoadVideoPlaylists(IEnumerable<DeviceLibraryItem> items);

		void LoadMusicPlaylists(IEnumerable<DeviceLibraryItem> items);

		void LoadSubscriptionPlaylists(IEnumerable<DeviceLibraryItem> items);

		void ShowDeviceCapacity(long totalCapacity, long freeCapacity);

		void Clear();
		
		void ClearPhotoTree();
		
		void ClearVideoTree();
		
		void ClearMusicTree();
		
		void ClearSubscriptionsTree();

		/// <summary>
		/// Checking takes playlist id strings, whereas loading and the Selected lists use
		/// DeviceLibraryItem objects.
		/// </summary>
		void CheckPicturePlaylists(IEnumerable<string> playlistIds);

		void CheckVideoPlaylists(IEnumerable<string> playlistIds);

		void CheckMusicPlaylists(IEnumerable<string> playlistIds);
		
		void CheckSubscriptionPlaylists(IEnumerable<string> playlistIds);

		/// <summary>
		/// Each profile list comes with the guid of the selected profile; subscriptions have no
		/// encode options here.
		/// </summary>
		void SetPictureOptions(IList<EncodeProfile> pictureProfiles, string selectedProfileGuid);

		void SetVideoOptions(IList<EncodeProfile> videoProfiles, string selectedProfileGuid);

		void SetMusicOptions(IList<EncodeProfile> musicProfiles, string selectedProfileGuid);
		
		void EnableSubscriptionEpisodeFilter(bool enable);
		
		void CheckSubscriptionEpisodeFilter(bool enable);
		
		bool SubscriptionEpisodeFilterEnabled();
		
		void SetSubscriptionEpisodeFilterOption(EpisodeFilterOption option);
		
		EpisodeFilterOption GetSubscriptionEpisodeFilterOption();

		void Hide();

		bool IsSyncSet
		{
			get;
		}
		
		void SetupSynchronizationEnabling(bool enable, string reason);
	}
}
