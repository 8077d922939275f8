/*
 * Declares the contract for a per-user preference store: most settings are plain get/set
 * properties, while form state, library sources and device serials go through keyed methods.
 * SaveAndNotifyIfDirty is the interface's one saving member. A separate registry-side interface
 * carries one flag and its own Save. The enums beside them give the value sets these settings use,
 * and UserPreferenceItem holds one bit per preference item.
 */
namespace LanviRo.Model.Interfaces
{
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;
	using Solbenex.Components.Common;

	public interface IUserPreferencesModel
	{
		event EventHandler<PreferencesSavedEventArgs> PreferencesSaved;

		event EventHandler<RootFolderChangedEventArgs> RootFolderChanged;

		bool DontScanITunes { get; set; }

		bool DontScanWmp { get; set; }

		bool RefreshITunesPlaylists { get; set; }

		bool RefreshWmpPlaylists { get; set; }

		bool HideSyncAlerts { get; set; }

		bool DontSyncOnAppStart { get; set; }

		int WifiAutoSyncInterval { get; set; }

		bool DontShowMusicLoadError { get; set; }

		bool DontShowDRMDialogOnSync { get; set; }

		bool ShowAdvanceSyncOptions { get; set; }

		bool ShowTopNewReleases { get; set; }

		string PurchasePlaylist { get; set; }

		bool PurchaseWithoutConfirmation { get; set; }

		string SubscriptionDownloadPath { get; set; }

		long SubscriptionDownloadLimit { get; set; }

		bool EnableSubscriptionDownloadLimit { get; set; }

		bool DisableAutoSubscriptionDownload { get; set; }

		bool ShowActivitiesViewAtStartup { get; set; }

		string Ui { get; set; }

		bool MediaPlayerDrawerOpen { get; set; }

		bool LogTracing { get; set; }

		bool DisableBonjour { get; set; }

		bool DumpAirSyncFileSystem { get; set; }

		bool DontZipAirSyncFileSystem { get; set; }

		bool DontSwitchToUnpairedDevice { get; set; }

		bool ShareOverUpnp { get; set; }

		string FriendlyUpnpName { get; set; }

		string LastValidManualConnectIP { get; set; }

		int MainFormSplitPositionV26 { get; set; }

		int PublishSplitPosition { get; set; }

		int MediaBrowserSplitPosition { get; set; }

		uint LogDomains { get; set; }

		bool HideAirSyncAlerts { get; set; }

		ColumnStateModel PLPicturesColumnState { get; set; }

		ColumnStateModel PLVideosColumnState { get; set; }

		ColumnStateModel PLMusicColumnState { get; set; }

		ColumnStateModel PLPlaylistColumnState { get; set; }

		ListViewMode PicturesViewMode { get; set; }

		ListViewMode VideosViewMode { get; set; }

		ListViewMode MusicViewMode { get; set; }

		ListViewMode PlaylistViewMode { get; set; }

		ListViewMode EpisodesViewMode { get; set; }

		ColumnStateModel DevicePicturesColumnState { get; set; }

		ColumnStateModel DeviceVideosColumnState { get; set; }

		ColumnStateModel DeviceMusicColumnState { get; set; }

		int MusicPlayerVolume { get; set; }

		bool MusicPlayerVolumeMute { get; set; }

		int ThumbnailIconSize { get; set; }

		SyncResultsShowOption SyncResultsShowOption { get; set; }

		string YouTubeToken { get; set; }

		string YouTubeUsername { get; set; }

		string FlickrToken { get; set; }

		string AmazonToken { get; set; }

		/// <summary>
		/// Form state is stored per string key, so a form must pass the same key to get and to set
		/// in order to find its saved state.
		/// </summary>
		IFormStateModel GetFormStateModel(string formKey);

		void SetFormStateModel(string formKey, IFormStateModel formStateModel);

		IList<LibrarySource> GetLibrarySourcesFor(MediaType type);

		/// <summary>
		/// Returns a LibrarySourceError rather than void; None is value 0, so a result left at its
		/// default equals None.
		/// </summary>
		LibrarySourceError SetLibrarySource(MediaType type, string path);

		string GetDefaultPathFor(MediaType type);

		string iTunesXmlFilePath { get; set; }

		bool IsLanviRoSync { get; set; }

		/// <summary>
		/// Serials are added and looked up as plain strings, so callers must pass a serial in the
		/// same form both times for ContainsAirSyncSerial to match it.
		/// </summary>
		void AddAirSyncSerial(string serial);

		bool ContainsAirSyncSerial(string serial);

		bool IsSyncSettingsReusable { get; set; }

		void SaveAndNotifyIfDirty();
	}

	/// <summary>
	/// Not derived from IUserPreferencesModel; it has its own Save, separate from
	/// SaveAndNotifyIfDirty.
	/// </summary>
	public interface IWindowsRegistryUserPreferencesModel
	{
		bool StartOnDeviceConnect { get; set; }

		void Save();
	}

	/// <summary>
	/// AccessError shares PathMissing's value 2, so the two can't be told apart at run time,
	/// ToString may give either name, and a switch can't list both as case labels.
	/// </summary>
	public enum LibrarySourceError
	{
		None,

		PathTooLong,

		PathMissing,

		/// <summary>
		/// Another name of PathMissing, which the model's check reports for a folder that isn't there.
		/// </summary>
		AccessError = PathMissing,
	}

	/// <summary>
	/// Numbering starts at 1, so default(ListViewMode), value 0, matches no named member; code
	/// reading a stored 0 gets an unnamed value.
	/// </summary>
	public enum ListViewMode
	{
		Detail = 1,

		Thumbnail = 2,

		NotApplicable = 3
	}

	/// <summary>
	/// Stopped is value 0, so a PlayState field left at its default reads as Stopped.
	/// </summary>
	public enum PlayState
	{
		Stopped,

		Playing,

		Paused,

		Loading,
	}

	[Serializable]
	public enum SyncPlaylistType
	{
		Folder,

		ITunes,

		WindowsMedia,

		Playlist,
	}

	/// <summary>
	/// ShowAll is ShowSuccessful | ShowErrors (1 | 2 = 3). Because NotSet is 0, HasFlag(NotSet) is
	/// true for every value, so test for it by comparing with NotSet instead.
	/// </summary>
	[Flags]
	public enum SyncResultsShowOption
	{
		NotSet = 0x00,

		ShowSuccessful = 0x01,

		ShowErrors = 0x02,

		ShowAll = 0x03,
	}

	/// <summary>
	/// Each member is a distinct single bit, from 2^0 up to 2^56, so any set of items combines into
	/// one long with |. The long base type is needed from SubscriptionDownloadPath on: 0x80000000
	/// is 2^31, one past int's largest value.
	/// </summary>
	[Flags]
	public enum UserPreferenceItem : long
	{
		DontScanITunes = 0x0000001L,

		DontScanWmp = 0x0000002L,

		RefreshITunesPlaylists = 0x0000004L,

		RefreshWmpPlaylists = 0x0000008L,

		MainFormSplitPosition = 0x0000010L,

		FormState = 0x0000020L,

		MusicPlayerVolume = 0x0000040L,

		Ui = 0x0000080L,

		HideSyncAlerts = 0x0000100L,

		PublishSplitPosition = 0x0000200L,

		DontSyncOnAppStart = 0x0000400L,

		DontShowMusicLoadError = 0x0000800L,

		ShowAdvanceSyncOptions = 0x0001000L,

		ThumbnailIconSize = 0x0002000L,

		MediaBrowserSplitPosition = 0x0004000L,

		PLPicturesColumnState = 0x0008000L,

		PLVideosColumnState = 0x0010000L,

		PLMusicColumnState = 0x0020000L,

		PLPlaylistColumnState = 0x0040000L,

		DeviceMusicColumnState = 0x0080000L,

		DevicePicturesColumnState = 0x0100000L,

		DeviceVideosColumnState = 0x0200000L,

		PicturesViewMode = 0x0400000L,

		VideosViewMode = 0x0800000L,

		MusicViewMode = 0x1000000L,

		PlaylistViewMode = 0x2000000L,

		EpisodesViewMode = 0x4000000L,

		DontShowDRMDialogOnSync = 0x8000000L,

		PurchasePlaylist = 0x10000000L,

		ShowTopNewReleases = 0x20000000L,

		PurchaseWithoutConfirmation = 0x40000000L,

		SubscriptionDownloadPath = 0x80000000L,

		SubscriptionDownloadLimit = 0x100000000L,

		EnableSubscriptionDownloadLimit = 0x200000000L,

		DisableAutoSubscriptionDownload = 0x400000000L,

		ShowActivitiesViewAtStartup = 0x800000000L,

		MediaPlayerDrawerOpen = 0x1000000000L,

		MusicPlayerVolumeMute = 0x2000000000L,

		SyncResultsShowOption = 0x4000000000L,

		WifiAutoSyncInterval = 0x8000000000L,

		LogTracing = 0x10000000000L,

		DislabeBonjour = 0x20000000000L,

		DumpAirSyncFileSystem = 0x40000000000L,

		DontSwitchToUnpairedDevice = 0x80000000000L,

		ShareOverUpnp = 0x100000000000L,

		FriendlyUpnpName = 0x200000000000L,

		LastValidManualConnectIP = 0x400000000000L,

		LibrarySources = 0x800000000000L,

		YouTubeToken = 0x1000000000000L,

		YouTubeUsername = 0x2000000000000L,

		FlickrToken = 0x4000000000000L,

		AmazonToken = 0x8000000000000L,

		LogDomains = 0x10000000000000L,

		HideAirSyncAlerts = 0x20000000000000L,

		IsLanviRoSync = 0x40000000000000L,

		AirSyncSerials = 0x80000000000000L,

		IsSyncSettingsReusable = 0x100000000000000L,
	}
}
