namespace LanviRo.Desktop.Forms.Properties
{
	/// <summary>
	/// A strongly-typed resource class, for looking up localized strings, etc.
	/// Public because LanviRo.Desktop (005) reads it too. The theme values in the .resx are read
	/// by name through LanviRo.Desktop.Themes.ThemeManager, which uses this ResourceManager.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	[System.Diagnostics.DebuggerNonUserCode]
	[System.Runtime.CompilerServices.CompilerGenerated]
	public class Resources
	{
		private static System.Resources.ResourceManager resourceMan;

		private static System.Globalization.CultureInfo resourceCulture;

		internal Resources()
		{
		}

		/// <summary>
		/// Returns the cached ResourceManager instance used by this class.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		public static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					System.Resources.ResourceManager temp = new System.Resources.ResourceManager("LanviRo.Desktop.Forms.Properties.Resources", typeof(Resources).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}

		/// <summary>
		/// Overrides the current thread's CurrentUICulture property for all
		/// resource lookups using this strongly typed resource class.
		/// </summary>
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		public static System.Globalization.CultureInfo Culture
		{
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}

		public static string ActivateMediaSync
		{
			get { return ResourceManager.GetString("ActivateMediaSync", resourceCulture); }
		}

		public static string ActivateMediaSyncTitle
		{
			get { return ResourceManager.GetString("ActivateMediaSyncTitle", resourceCulture); }
		}

		public static string ActivateMSCDescription
		{
			get { return ResourceManager.GetString("ActivateMSCDescription", resourceCulture); }
		}

		public static string ActivateMTPDescription
		{
			get { return ResourceManager.GetString("ActivateMTPDescription", resourceCulture); }
		}

		public static string ActivateMusicAndPictureSync
		{
			get { return ResourceManager.GetString("ActivateMusicAndPictureSync", resourceCulture); }
		}

		public static string ActivateMusicAndPictureSyncTitle
		{
			get { return ResourceManager.GetString("ActivateMusicAndPictureSyncTitle", resourceCulture); }
		}

		public static string ActivateMusicAndVideoSync
		{
			get { return ResourceManager.GetString("ActivateMusicAndVideoSync", resourceCulture); }
		}

		public static string ActivateMusicAndVideoSyncTitle
		{
			get { return ResourceManager.GetString("ActivateMusicAndVideoSyncTitle", resourceCulture); }
		}

		public static string ActivateMusicSync
		{
			get { return ResourceManager.GetString("ActivateMusicSync", resourceCulture); }
		}

		public static string ActivateMusicSyncTitle
		{
			get { return ResourceManager.GetString("ActivateMusicSyncTitle", resourceCulture); }
		}

		public static string ActivatePictureAndVideoSync
		{
			get { return ResourceManager.GetString("ActivatePictureAndVideoSync", resourceCulture); }
		}

		public static string ActivatePictureAndVideoSyncTitle
		{
			get { return ResourceManager.GetString("ActivatePictureAndVideoSyncTitle", resourceCulture); }
		}

		public static string ActivatePictureSync
		{
			get { return ResourceManager.GetString("ActivatePictureSync", resourceCulture); }
		}

		public static string ActivatePictureSyncTitle
		{
			get { return ResourceManager.GetString("ActivatePictureSyncTitle", resourceCulture); }
		}

		public static string ActivateVideoSync
		{
			get { return ResourceManager.GetString("ActivateVideoSync", resourceCulture); }
		}

		public static string ActivateVideoSyncTitle
		{
			get { return ResourceManager.GetString("ActivateVideoSyncTitle", resourceCulture); }
		}

		public static string ActivityPausedOneItem
		{
			get { return ResourceManager.GetString("ActivityPausedOneItem", resourceCulture); }
		}

		public static string ActivityPausedThreeItems
		{
			get { return ResourceManager.GetString("ActivityPausedThreeItems", resourceCulture); }
		}

		public static string ActivityPausedTwoItems
		{
			get { return ResourceManager.GetString("ActivityPausedTwoItems", resourceCulture); }
		}

		public static string ActivityViewCaption
		{
			get { return ResourceManager.GetString("ActivityViewCaption", resourceCulture); }
		}

		public static string ActvitiesMenuCaption
		{
			get { return ResourceManager.GetString("ActvitiesMenuCaption", resourceCulture); }
		}

		public static string AddFilesToLibrary
		{
			get { return ResourceManager.GetString("AddFilesToLibrary", resourceCulture); }
		}

		public static string AddFolderToLibrary
		{
			get { return ResourceManager.GetString("AddFolderToLibrary", resourceCulture); }
		}

		public static string AddingToLibrary
		{
			get { return ResourceManager.GetString("AddingToLibrary", resourceCulture); }
		}

		public static string AddingToPlaylist
		{
			get { return ResourceManager.GetString("AddingToPlaylist", resourceCulture); }
		}

		public static string AddToLibraryOperationOnItemXofYTotal
		{
			get { return ResourceManager.GetString("AddToLibraryOperationOnItemXofYTotal", resourceCulture); }
		}

		public static string AddToLibraryTip
		{
			get { return ResourceManager.GetString("AddToLibraryTip", resourceCulture); }
		}

		public static string AddToNewPlaylist
		{
			get { return ResourceManager.GetString("AddToNewPlaylist", resourceCulture); }
		}

		public static string AddToPlaylist
		{
			get { return ResourceManager.GetString("AddToPlaylist", resourceCulture); }
		}

		public static string AddToPublishTip
		{
			get { return ResourceManager.GetString("AddToPublishTip", resourceCulture); }
		}

		public static string AddToSend
		{
			get { return ResourceManager.GetString("AddToSend", resourceCulture); }
		}

		public static string AirSyncAddAirSyncDevice
		{
			get { return ResourceManager.GetString("AirSyncAddAirSyncDevice", resourceCulture); }
		}

		public static string AirSyncAddAirSyncDeviceDialogTitle
		{
			get { return ResourceManager.GetString("AirSyncAddAirSyncDeviceDialogTitle", resourceCulture); }
		}

		public static string AirSyncAuthScreenAuthTimeout
		{
			get { return ResourceManager.GetString("AirSyncAuthScreenAuthTimeout", resourceCulture); }
		}

		public static string AirSyncAuthScreenNetworkError
		{
			get { return ResourceManager.GetString("AirSyncAuthScreenNetworkError", resourceCulture); }
		}

		public static string AirSyncAuthScreenPasscodeError
		{
			get { return ResourceManager.GetString("AirSyncAuthScreenPasscodeError", resourceCulture); }
		}

		public static string AirSyncAuthScreenPending
		{
			get { return ResourceManager.GetString("AirSyncAuthScreenPending", resourceCulture); }
		}

		public static string AirSyncAuthScreenSuccess
		{
			get { return ResourceManager.GetString("AirSyncAuthScreenSuccess", resourceCulture); }
		}

		public static string AirSyncRefreshDevices
		{
			get { return ResourceManager.GetString("AirSyncRefreshDevices", resourceCulture); }
		}

		public static string Album
		{
			get { return ResourceManager.GetString("Album", resourceCulture); }
		}

		public static System.Drawing.Bitmap AlbumImage
		{
			get
			{
				object obj = ResourceManager.GetObject("AlbumImage", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static System.Drawing.Bitmap alert
		{
			get
			{
				object obj = ResourceManager.GetObject("alert", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static string AllAlbums
		{
			get { return ResourceManager.GetString("AllAlbums", resourceCulture); }
		}

		public static string AllArtists
		{
			get { return ResourceManager.GetString("AllArtists", resourceCulture); }
		}

		public static string AllCaption
		{
			get { return ResourceManager.GetString("AllCaption", resourceCulture); }
		}

		public static string AllFolders
		{
			get { return ResourceManager.GetString("AllFolders", resourceCulture); }
		}

		public static string AllGenres
		{
			get { return ResourceManager.GetString("AllGenres", resourceCulture); }
		}

		public static string AlsoDeleteEpisodes
		{
			get { return ResourceManager.GetString("AlsoDeleteEpisodes", resourceCulture); }
		}

		public static string AppsHomeUrl
		{
			get { return ResourceManager.GetString("AppsHomeUrl", resourceCulture); }
		}

		public static byte[] Aqua
		{
			get
			{
				object obj = ResourceManager.GetObject("Aqua", resourceCulture);
				return (byte[])obj;
			}
		}

		public static string ArtDownloadFailed
		{
			get { return ResourceManager.GetString("ArtDownloadFailed", resourceCulture); }
		}

		public static string ArtDownloadNotFound
		{
			get { return ResourceManager.GetString("ArtDownloadNotFound", resourceCulture); }
		}

		public static string ArtDownloadTimeout
		{
			get { return ResourceManager.GetString("ArtDownloadTimeout", resourceCulture); }
		}

		public static string Artist
		{
			get { return ResourceManager.GetString("Artist", resourceCulture); }
		}

		public static System.Drawing.Bitmap ArtistImage
		{
			get
			{
				object obj = ResourceManager.GetObject("ArtistImage", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static string AudioLowercase
		{
			get { return ResourceManager.GetString("AudioLowercase", resourceCulture); }
		}

		public static string Audios
		{
			get { return ResourceManager.GetString("Audios", resourceCulture); }
		}

		public static string AudioVideoMaxDurationExceedAlert
		{
			get { return ResourceManager.GetString("AudioVideoMaxDurationExceedAlert", resourceCulture); }
		}

		public static string BlankMediaAlert
		{
			get { return ResourceManager.GetString("BlankMediaAlert", resourceCulture); }
		}

		public static System.Drawing.Bitmap BubbleBackdrop2
		{
			get
			{
				object obj = ResourceManager.GetObject("BubbleBackdrop2", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static System.Drawing.Bitmap BubbleCloseSprite2
		{
			get
			{
				object obj = ResourceManager.GetObject("BubbleCloseSprite2", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static string CancelCaption
		{
			get { return ResourceManager.GetString("CancelCaption", resourceCulture); }
		}

		public static string CancelDownload
		{
			get { return ResourceManager.GetString("CancelDownload", resourceCulture); }
		}

		public static string CannotSendMusic
		{
			get { return ResourceManager.GetString("CannotSendMusic", resourceCulture); }
		}

		public static string CantPlayProtectedVideo
		{
			get { return ResourceManager.GetString("CantPlayProtectedVideo", resourceCulture); }
		}

		public static string CapacityDevice
		{
			get { return ResourceManager.GetString("CapacityDevice", resourceCulture); }
		}

		public static string CheckForUpdate
		{
			get { return ResourceManager.GetString("CheckForUpdate", resourceCulture); }
		}

		public static string CheckForUpdates
		{
			get { return ResourceManager.GetString("CheckForUpdates", resourceCulture); }
		}

		public static string CleanupLibraryScanOperationOnItemXofYTotal
		{
			get { return ResourceManager.GetString("CleanupLibraryScanOperationOnItemXofYTotal", resourceCulture); }
		}

		public static string Close
		{
			get { return ResourceManager.GetString("Close", resourceCulture); }
		}

		public static System.Drawing.Bitmap CloseButtonImage
		{
			get
			{
				object obj = ResourceManager.GetObject("CloseButtonImage", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static string CloseCaption
		{
			get { return ResourceManager.GetString("CloseCaption", resourceCulture); }
		}

		public static System.Drawing.Bitmap ClosedFolder
		{
			get
			{
				object obj = ResourceManager.GetObject("ClosedFolder", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static string CommittingAdditions
		{
			get { return ResourceManager.GetString("CommittingAdditions", resourceCulture); }
		}

		public static string CommittingDeletions
		{
			get { return ResourceManager.GetString("CommittingDeletions", resourceCulture); }
		}

		public static string ConfirmationDialogTitleQuit
		{
			get { return ResourceManager.GetString("ConfirmationDialogTitleQuit", resourceCulture); }
		}

		public static string ConfirmUnsubscribeMessage
		{
			get { return ResourceManager.GetString("ConfirmUnsubscribeMessage", resourceCulture); }
		}

		public static string ConfirmUnsubscribeMultipleMessage
		{
			get { return ResourceManager.GetString("ConfirmUnsubscribeMultipleMessage", resourceCulture); }
		}

		public static string ConfirmUnsubscribeTitle
		{
			get { return ResourceManager.GetString("ConfirmUnsubscribeTitle", resourceCulture); }
		}

		public static string CopyToDeviceTip
		{
			get { return ResourceManager.GetString("CopyToDeviceTip", resourceCulture); }
		}

		public static string CountAudioFile
		{
			get { return ResourceManager.GetString("CountAudioFile", resourceCulture); }
		}

		public static string CountAudioFiles
		{
			get { return ResourceManager.GetString("CountAudioFiles", resourceCulture); }
		}

		public static string CountFile
		{
			get { return ResourceManager.GetString("CountFile", resourceCulture); }
		}

		public static string CountFiles
		{
			get { return ResourceManager.GetString("CountFiles", resourceCulture); }
		}

		public static string CountPicture
		{
			get { return ResourceManager.GetString("CountPicture", resourceCulture); }
		}

		public static string CountPictures
		{
			get { return ResourceManager.GetString("CountPictures", resourceCulture); }
		}

		public static string CountVideo
		{
			get { return ResourceManager.GetString("CountVideo", resourceCulture); }
		}

		public static string CountVideos
		{
			get { return ResourceManager.GetString("CountVideos", resourceCulture); }
		}

		public static string CreateFolderConfirmation
		{
			get { return ResourceManager.GetString("CreateFolderConfirmation", resourceCulture); }
		}

		public static string DebugMenuItem
		{
			get { return ResourceManager.GetString("DebugMenuItem", resourceCulture); }
		}

		public static string DebugSendLogFileMenuItem
		{
			get { return ResourceManager.GetString("DebugSendLogFileMenuItem", resourceCulture); }
		}

		public static string DeleteCaption
		{
			get { return ResourceManager.GetString("DeleteCaption", resourceCulture); }
		}

		public static string DeleteMediaOperationOnItemXofYTotal
		{
			get { return ResourceManager.GetString("DeleteMediaOperationOnItemXofYTotal", resourceCulture); }
		}

		public static string DeleteMediaTitle
		{
			get { return ResourceManager.GetString("DeleteMediaTitle", resourceCulture); }
		}

		public static string DeletePlaylistAlert
		{
			get { return ResourceManager.GetString("DeletePlaylistAlert", resourceCulture); }
		}

		public static string DeletePodcast
		{
			get { return ResourceManager.GetString("DeletePodcast", resourceCulture); }
		}

		public static string DeleteSelectedPodcasts
		{
			get { return ResourceManager.GetString("DeleteSelectedPodcasts", resourceCulture); }
		}

		public static string DeletingMedia
		{
			get { return ResourceManager.GetString("DeletingMedia", resourceCulture); }
		}

		public static System.Drawing.Bitmap device_generic_cellphone_48x48
		{
			get
			{
				object obj = ResourceManager.GetObject("device_generic_cellphone_48x48", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static string DeviceCapacitySuffixGB
		{
			get { return ResourceManager.GetString("DeviceCapacitySuffixGB", resourceCulture); }
		}

		public static string DeviceCapacitySuffixMB
		{
			get { return ResourceManager.GetString("DeviceCapacitySuffixMB", resourceCulture); }
		}

		public static string DeviceTellUsMore
		{
			get { return ResourceManager.GetString("DeviceTellUsMore", resourceCulture); }
		}

		public static string DonateBloodMenuItem
		{
			get { return ResourceManager.GetString("DonateBloodMenuItem", resourceCulture); }
		}

		public static string DonateDrinkMenuItem
		{
			get { return ResourceManager.GetString("DonateDrinkMenuItem", resourceCulture); }
		}

		public static string DonateMenuItem
		{
			get { return ResourceManager.GetString("DonateMenuItem", resourceCulture); }
		}

		public static string DoNotDisconnect
		{
			get { return ResourceManager.GetString("DoNotDisconnect", resourceCulture); }
		}

		public static string DoNotShowThisMessageAgainPrompt
		{
			get { return ResourceManager.GetString("DoNotShowThisMessageAgainPrompt", resourceCulture); }
		}

		public static string Download
		{
			get { return ResourceManager.GetString("Download", resourceCulture); }
		}

		public static System.Drawing.Bitmap download3
		{
			get
			{
				object obj = ResourceManager.GetObject("download3", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static string DownloadCompleted
		{
			get { return ResourceManager.GetString("DownloadCompleted", resourceCulture); }
		}

		public static string DownloadFailed
		{
			get { return ResourceManager.GetString("DownloadFailed", resourceCulture); }
		}

		public static string DownloadPending
		{
			get { return ResourceManager.GetString("DownloadPending", resourceCulture); }
		}

		public static string DownloadPodcast
		{
			get { return ResourceManager.GetString("DownloadPodcast", resourceCulture); }
		}

		public static string DownloadSelectedPodcasts
		{
			get { return ResourceManager.GetString("DownloadSelectedPodcasts", resourceCulture); }
		}

		public static string DownloadTrackErrorMessage
		{
			get { return ResourceManager.GetString("DownloadTrackErrorMessage", resourceCulture); }
		}

		public static string DownloadWasCancelled
		{
			get { return ResourceManager.GetString("DownloadWasCancelled", resourceCulture); }
		}

		public static string DTAirSyncManualConnectUrl
		{
			get { return ResourceManager.GetString("DTAirSyncManualConnectUrl", resourceCulture); }
		}

		public static string DTAndroidMusicRelativeUrl
		{
			get { return ResourceManager.GetString("DTAndroidMusicRelativeUrl", resourceCulture); }
		}

		public static string DTForumListSupportedDevicesUrl
		{
			get { return ResourceManager.GetString("DTForumListSupportedDevicesUrl", resourceCulture); }
		}

		public static string DTForumUrl
		{
			get { return ResourceManager.GetString("DTForumUrl", resourceCulture); }
		}

		public static string EditCaption
		{
			get { return ResourceManager.GetString("EditCaption", resourceCulture); }
		}

		public static string EmailAddress
		{
			get { return ResourceManager.GetString("EmailAddress", resourceCulture); }
		}

		public static string EmailLengthAlert
		{
			get { return ResourceManager.GetString("EmailLengthAlert", resourceCulture); }
		}

		public static string EmptyEmailAddress
		{
			get { return ResourceManager.GetString("EmptyEmailAddress", resourceCulture); }
		}

		public static string EnterPasswordAlert
		{
			get { return ResourceManager.GetString("EnterPasswordAlert", resourceCulture); }
		}

		public static string EnterPasswordLengthAlert
		{
			get { return ResourceManager.GetString("EnterPasswordLengthAlert", resourceCulture); }
		}

		public static string EnterUserNameAlert
		{
			get { return ResourceManager.GetString("EnterUserNameAlert", resourceCulture); }
		}

		public static string EnterValidEmailAddress
		{
			get { return ResourceManager.GetString("EnterValidEmailAddress", resourceCulture); }
		}

		public static string ErrorCreatingFolder
		{
			get { return ResourceManager.GetString("ErrorCreatingFolder", resourceCulture); }
		}

		public static System.Drawing.Bitmap ErrorExclamation
		{
			get
			{
				object obj = ResourceManager.GetObject("ErrorExclamation", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static string ErrorLaunchingWebBrowser
		{
			get { return ResourceManager.GetString("ErrorLaunchingWebBrowser", resourceCulture); }
		}

		public static string ErrorPlayingVideo
		{
			get { return ResourceManager.GetString("ErrorPlayingVideo", resourceCulture); }
		}

		public static string FaqCaption
		{
			get { return ResourceManager.GetString("FaqCaption", resourceCulture); }
		}

		public static string File
		{
			get { return ResourceManager.GetString("File", resourceCulture); }
		}

		public static string FileFormatNotSupported
		{
			get { return ResourceManager.GetString("FileFormatNotSupported", resourceCulture); }
		}

		public static string FileNotFound
		{
			get { return ResourceManager.GetString("FileNotFound", resourceCulture); }
		}

		public static string FileNotFoundMessage
		{
			get { return ResourceManager.GetString("FileNotFoundMessage", resourceCulture); }
		}

		public static string FolderIsReadOnly
		{
			get { return ResourceManager.GetString("FolderIsReadOnly", resourceCulture); }
		}

		public static string FolderNameTooLong
		{
			get { return ResourceManager.GetString("FolderNameTooLong", resourceCulture); }
		}

		public static string FolderNotAValidDriveType
		{
			get { return ResourceManager.GetString("FolderNotAValidDriveType", resourceCulture); }
		}

		public static string Folders
		{
			get { return ResourceManager.GetString("Folders", resourceCulture); }
		}

		public static string FollowUsCaption
		{
			get { return ResourceManager.GetString("FollowUsCaption", resourceCulture); }
		}

		public static string FollowUsOpeningBrowser
		{
			get { return ResourceManager.GetString("FollowUsOpeningBrowser", resourceCulture); }
		}

		public static string FollowUsTryAgain
		{
			get { return ResourceManager.GetString("FollowUsTryAgain", resourceCulture); }
		}

		public static string FollowUsTryAgainDescription
		{
			get { return ResourceManager.GetString("FollowUsTryAgainDescription", resourceCulture); }
		}

		public static string FollowUsTwitterUrl
		{
			get { return ResourceManager.GetString("FollowUsTwitterUrl", resourceCulture); }
		}

		public static System.Drawing.Bitmap FriendNotSelected
		{
			get
			{
				object obj = ResourceManager.GetObject("FriendNotSelected", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static System.Drawing.Bitmap FriendSelected
		{
			get
			{
				object obj = ResourceManager.GetObject("FriendSelected", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static System.Drawing.Bitmap fullScreen
		{
			get
			{
				object obj = ResourceManager.GetObject("fullScreen", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static System.Drawing.Bitmap fullsize
		{
			get
			{
				object obj = ResourceManager.GetObject("fullsize", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static string General
		{
			get { return ResourceManager.GetString("General", resourceCulture); }
		}

		public static System.Drawing.Bitmap GenreImage
		{
			get
			{
				object obj = ResourceManager.GetObject("GenreImage", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static string Genres
		{
			get { return ResourceManager.GetString("Genres", resourceCulture); }
		}

		public static string Gmail
		{
			get { return ResourceManager.GetString("Gmail", resourceCulture); }
		}

		public static string GoogleReaderNoNewSubscriptionsMessage
		{
			get { return ResourceManager.GetString("GoogleReaderNoNewSubscriptionsMessage", resourceCulture); }
		}

		public static string GoToAmazonCaption
		{
			get { return ResourceManager.GetString("GoToAmazonCaption", resourceCulture); }
		}

		public static string HelpCaption
		{
			get { return ResourceManager.GetString("HelpCaption", resourceCulture); }
		}

		public static string HideSyncAlerts
		{
			get { return ResourceManager.GetString("HideSyncAlerts", resourceCulture); }
		}

		public static string ImportDialogCaption
		{
			get { return ResourceManager.GetString("ImportDialogCaption", resourceCulture); }
		}

		public static string ImportFromGoogleErrorMessage
		{
			get { return ResourceManager.GetString("ImportFromGoogleErrorMessage", resourceCulture); }
		}

		public static string ImportFromGoogleInvalidCredentials
		{
			get { return ResourceManager.GetString("ImportFromGoogleInvalidCredentials", resourceCulture); }
		}

		public static string ImportFromGoogleSuccessMessage
		{
			get { return ResourceManager.GetString("ImportFromGoogleSuccessMessage", resourceCulture); }
		}

		public static string ImportFromGoogleTryAgainLater
		{
			get { return ResourceManager.GetString("ImportFromGoogleTryAgainLater", resourceCulture); }
		}

		public static string ImportFromGoogleUnexpectedError
		{
			get { return ResourceManager.GetString("ImportFromGoogleUnexpectedError", resourceCulture); }
		}

		public static string ImportGRMenuCaption
		{
			get { return ResourceManager.GetString("ImportGRMenuCaption", resourceCulture); }
		}

		public static string ImportInstruction
		{
			get { return ResourceManager.GetString("ImportInstruction", resourceCulture); }
		}

		public static string ImportMenuCaption
		{
			get { return ResourceManager.GetString("ImportMenuCaption", resourceCulture); }
		}

		public static string InvalidEmailPasswordAlert
		{
			get { return ResourceManager.GetString("InvalidEmailPasswordAlert", resourceCulture); }
		}

		public static string InvalidFolderName
		{
			get { return ResourceManager.GetString("InvalidFolderName", resourceCulture); }
		}

		public static string InvalidImage
		{
			get { return ResourceManager.GetString("InvalidImage", resourceCulture); }
		}

		public static System.Drawing.Bitmap lanviRo4SendButton
		{
			get
			{
				object obj = ResourceManager.GetObject("lanviRo4SendButton", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static System.Drawing.Bitmap lanviRo_48x48
		{
			get
			{
				object obj = ResourceManager.GetObject("lanviRo_48x48", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static string lanviRoCaption
		{
			get { return ResourceManager.GetString("lanviRoCaption", resourceCulture); }
		}

		public static string LanviRoUpdate
		{
			get { return ResourceManager.GetString("LanviRoUpdate", resourceCulture); }
		}

		public static string LanviRoUpdateDownloadFailure
		{
			get { return ResourceManager.GetString("LanviRoUpdateDownloadFailure", resourceCulture); }
		}

		public static string LanviRoUpdateNewVersion
		{
			get { return ResourceManager.GetString("LanviRoUpdateNewVersion", resourceCulture); }
		}

		public static string LanviRoUpdateProcessFailure
		{
			get { return ResourceManager.GetString("LanviRoUpdateProcessFailure", resourceCulture); }
		}

		public static string LaunchingITunesDialogMessage
		{
			get { return ResourceManager.GetString("LaunchingITunesDialogMessage", resourceCulture); }
		}

		public static string LaunchingITunesDialogTitle
		{
			get { return ResourceManager.GetString("LaunchingITunesDialogTitle", resourceCulture); }
		}

		public static System.Drawing.Bitmap LeftScrollArrow_original
		{
			get
			{
				object obj = ResourceManager.GetObject("LeftScrollArrow_original", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static string LibraryCaption
		{
			get { return ResourceManager.GetString("LibraryCaption", resourceCulture); }
		}

		public static System.Drawing.Bitmap LibraryMusic
		{
			get
			{
				object obj = ResourceManager.GetObject("LibraryMusic", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static string LibraryNameCannotBeEmpty
		{
			get { return ResourceManager.GetString("LibraryNameCannotBeEmpty", resourceCulture); }
		}

		public static System.Drawing.Bitmap LibraryPictures
		{
			get
			{
				object obj = ResourceManager.GetObject("LibraryPictures", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static System.Drawing.Bitmap LibraryVideo
		{
			get
			{
				object obj = ResourceManager.GetObject("LibraryVideo", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static string LinkFormatNotValid
		{
			get { return ResourceManager.GetString("LinkFormatNotValid", resourceCulture); }
		}

		public static System.Drawing.Bitmap List
		{
			get
			{
				object obj = ResourceManager.GetObject("List", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static string LoadingWarningText
		{
			get { return ResourceManager.GetString("LoadingWarningText", resourceCulture); }
		}

		public static string LogIn
		{
			get { return ResourceManager.GetString("LogIn", resourceCulture); }
		}

		public static System.Drawing.Bitmap logo_google
		{
			get
			{
				object obj = ResourceManager.GetObject("logo_google", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static System.Drawing.Bitmap logo_yahoo
		{
			get
			{
				object obj = ResourceManager.GetObject("logo_yahoo", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static string LogOut
		{
			get { return ResourceManager.GetString("LogOut", resourceCulture); }
		}

		public static string MaxDurationExceedShareAlert
		{
			get { return ResourceManager.GetString("MaxDurationExceedShareAlert", resourceCulture); }
		}

		public static string MediaCleanupConfirmationInstructions
		{
			get { return ResourceManager.GetString("MediaCleanupConfirmationInstructions", resourceCulture); }
		}

		public static string MediaCleanupConfirmationMessage
		{
			get { return ResourceManager.GetString("MediaCleanupConfirmationMessage", resourceCulture); }
		}

		public static string MediaCleanupNothingToDo
		{
			get { return ResourceManager.GetString("MediaCleanupNothingToDo", resourceCulture); }
		}

		public static string MediaItemNotExistAlert
		{
			get { return ResourceManager.GetString("MediaItemNotExistAlert", resourceCulture); }
		}

		public static System.Drawing.Bitmap mediaplayer_pausebutton
		{
			get
			{
				object obj = ResourceManager.GetObject("mediaplayer_pausebutton", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static System.Drawing.Bitmap mediaplayer_pausebutton_recessed
		{
			get
			{
				object obj = ResourceManager.GetObject("mediaplayer_pausebutton_recessed", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static System.Drawing.Bitmap mediaplayer_playbutton
		{
			get
			{
				object obj = ResourceManager.GetObject("mediaplayer_playbutton", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static System.Drawing.Bitmap mediaplayer_playbutton_recessed
		{
			get
			{
				object obj = ResourceManager.GetObject("mediaplayer_playbutton_recessed", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static string MediaRestoreConfirmationInstructions
		{
			get { return ResourceManager.GetString("MediaRestoreConfirmationInstructions", resourceCulture); }
		}

		public static string MediaRestoreConfirmationMessage
		{
			get { return ResourceManager.GetString("MediaRestoreConfirmationMessage", resourceCulture); }
		}

		public static string MediaRestoreNothingToDo
		{
			get { return ResourceManager.GetString("MediaRestoreNothingToDo", resourceCulture); }
		}

		public static string MissingFileDialogTitle
		{
			get { return ResourceManager.GetString("MissingFileDialogTitle", resourceCulture); }
		}

		public static string MissingFolderName
		{
			get { return ResourceManager.GetString("MissingFolderName", resourceCulture); }
		}

		public static string ModeSwitchDone
		{
			get { return ResourceManager.GetString("ModeSwitchDone", resourceCulture); }
		}

		public static string ModeSwitchFirstStep
		{
			get { return ResourceManager.GetString("ModeSwitchFirstStep", resourceCulture); }
		}

		public static System.Drawing.Bitmap ModeSwitching_Disconnect
		{
			get
			{
				object obj = ResourceManager.GetObject("ModeSwitching_Disconnect", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static System.Drawing.Bitmap ModeSwitching_EnableMassStorage
		{
			get
			{
				object obj = ResourceManager.GetObject("ModeSwitching_EnableMassStorage", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static System.Drawing.Bitmap ModeSwitching_EnableMTP
		{
			get
			{
				object obj = ResourceManager.GetObject("ModeSwitching_EnableMTP", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static string ModeSwitchSecondStepMSC
		{
			get { return ResourceManager.GetString("ModeSwitchSecondStepMSC", resourceCulture); }
		}

		public static string ModeSwitchSecondStepMTP
		{
			get { return ResourceManager.GetString("ModeSwitchSecondStepMTP", resourceCulture); }
		}

		public static string ModeSwitchTitle
		{
			get { return ResourceManager.GetString("ModeSwitchTitle", resourceCulture); }
		}

		public static string ModeSwitchTitleCompletedMSC
		{
			get { return ResourceManager.GetString("ModeSwitchTitleCompletedMSC", resourceCulture); }
		}

		public static string ModeSwitchTitleCompletedMTP
		{
			get { return ResourceManager.GetString("ModeSwitchTitleCompletedMTP", resourceCulture); }
		}

		public static string ModeSwitchTitleStillMSC
		{
			get { return ResourceManager.GetString("ModeSwitchTitleStillMSC", resourceCulture); }
		}

		public static string ModeSwitchTitleStillMTP
		{
			get { return ResourceManager.GetString("ModeSwitchTitleStillMTP", resourceCulture); }
		}

		public static string MoveToTrashButtonLabel
		{
			get { return ResourceManager.GetString("MoveToTrashButtonLabel", resourceCulture); }
		}

		public static string MusicCaption
		{
			get { return ResourceManager.GetString("MusicCaption", resourceCulture); }
		}

		public static string MusicStoreAuthCompleteActionCaption
		{
			get { return ResourceManager.GetString("MusicStoreAuthCompleteActionCaption", resourceCulture); }
		}

		public static string MusicStoreAuthCompleteMessage
		{
			get { return ResourceManager.GetString("MusicStoreAuthCompleteMessage", resourceCulture); }
		}

		public static string MusicStoreAuthCompleteTitle
		{
			get { return ResourceManager.GetString("MusicStoreAuthCompleteTitle", resourceCulture); }
		}

		public static string MusicStoreAuthDefaultAction
		{
			get { return ResourceManager.GetString("MusicStoreAuthDefaultAction", resourceCulture); }
		}

		public static string MusicStoreAuthDefaultMessage
		{
			get { return ResourceManager.GetString("MusicStoreAuthDefaultMessage", resourceCulture); }
		}

		public static string MusicStoreAuthDefaultTitle
		{
			get { return ResourceManager.GetString("MusicStoreAuthDefaultTitle", resourceCulture); }
		}

		public static string MusicStoreAuthErrorActionCaption
		{
			get { return ResourceManager.GetString("MusicStoreAuthErrorActionCaption", resourceCulture); }
		}

		public static string MusicStoreAuthErrorMessage
		{
			get { return ResourceManager.GetString("MusicStoreAuthErrorMessage", resourceCulture); }
		}

		public static string MusicStoreAuthErrorTitle
		{
			get { return ResourceManager.GetString("MusicStoreAuthErrorTitle", resourceCulture); }
		}

		public static string MusicStoreBrowserLaunchErrorMessage
		{
			get { return ResourceManager.GetString("MusicStoreBrowserLaunchErrorMessage", resourceCulture); }
		}

		public static string MusicStoreBrowserLaunchErrorTitle
		{
			get { return ResourceManager.GetString("MusicStoreBrowserLaunchErrorTitle", resourceCulture); }
		}

		public static string MusicStorePurchaseFailedAmazonInternalError
		{
			get { return ResourceManager.GetString("MusicStorePurchaseFailedAmazonInternalError", resourceCulture); }
		}

		public static string MusicStorePurchaseFailedBillingAddressInUSRequired
		{
			get { return ResourceManager.GetString("MusicStorePurchaseFailedBillingAddressInUSRequired", resourceCulture); }
		}

		public static string MusicStorePurchaseFailedBillingAddressInvalid
		{
			get { return ResourceManager.GetString("MusicStorePurchaseFailedBillingAddressInvalid", resourceCulture); }
		}

		public static string MusicStorePurchaseFailedCannotCharge
		{
			get { return ResourceManager.GetString("MusicStorePurchaseFailedCannotCharge", resourceCulture); }
		}

		public static string MusicStorePurchaseFailedSignInInvalid
		{
			get { return ResourceManager.GetString("MusicStorePurchaseFailedSignInInvalid", resourceCulture); }
		}

		public static string MusicStorePurchaseFailedTitle
		{
			get { return ResourceManager.GetString("MusicStorePurchaseFailedTitle", resourceCulture); }
		}

		public static string MusicStorePurchasesPlaylistName
		{
			get { return ResourceManager.GetString("MusicStorePurchasesPlaylistName", resourceCulture); }
		}

		public static string MusicStoreUpdateAccount
		{
			get { return ResourceManager.GetString("MusicStoreUpdateAccount", resourceCulture); }
		}

		public static string MusicStoreUpdateAccountCaption
		{
			get { return ResourceManager.GetString("MusicStoreUpdateAccountCaption", resourceCulture); }
		}

		public static string NewPlaylistCaption
		{
			get { return ResourceManager.GetString("NewPlaylistCaption", resourceCulture); }
		}

		public static string NoFilesSynced
		{
			get { return ResourceManager.GetString("NoFilesSynced", resourceCulture); }
		}

		public static string NoGmailContactsAvailable
		{
			get { return ResourceManager.GetString("NoGmailContactsAvailable", resourceCulture); }
		}

		public static string NoHotmailContactsAvailable
		{
			get { return ResourceManager.GetString("NoHotmailContactsAvailable", resourceCulture); }
		}

		public static string NoMediaSelectedToRemoveAlert
		{
			get { return ResourceManager.GetString("NoMediaSelectedToRemoveAlert", resourceCulture); }
		}

		public static string NoMediaToShareAlert
		{
			get { return ResourceManager.GetString("NoMediaToShareAlert", resourceCulture); }
		}

		public static string NoMediaWarning
		{
			get { return ResourceManager.GetString("NoMediaWarning", resourceCulture); }
		}

		public static string NoOutlookContactsAvailable
		{
			get { return ResourceManager.GetString("NoOutlookContactsAvailable", resourceCulture); }
		}

		public static string NoPermissionToCreate
		{
			get { return ResourceManager.GetString("NoPermissionToCreate", resourceCulture); }
		}

		public static string NoSubscriptionsYet
		{
			get { return ResourceManager.GetString("NoSubscriptionsYet", resourceCulture); }
		}

		public static string NowSyncing
		{
			get { return ResourceManager.GetString("NowSyncing", resourceCulture); }
		}

		public static string NoYahooContactsAvailable
		{
			get { return ResourceManager.GetString("NoYahooContactsAvailable", resourceCulture); }
		}

		public static string OKCaption
		{
			get { return ResourceManager.GetString("OKCaption", resourceCulture); }
		}

		public static string OnlySelected
		{
			get { return ResourceManager.GetString("OnlySelected", resourceCulture); }
		}

		public static System.Drawing.Bitmap OpenedFolder
		{
			get
			{
				object obj = ResourceManager.GetObject("OpenedFolder", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static string OutOfMemoryCaption
		{
			get { return ResourceManager.GetString("OutOfMemoryCaption", resourceCulture); }
		}

		public static string OutOfMemoryMessage
		{
			get { return ResourceManager.GetString("OutOfMemoryMessage", resourceCulture); }
		}

		public static string OverwriteButtonLabel
		{
			get { return ResourceManager.GetString("OverwriteButtonLabel", resourceCulture); }
		}

		public static string OverwriteExistingCaption
		{
			get { return ResourceManager.GetString("OverwriteExistingCaption", resourceCulture); }
		}

		public static string OverwritePrompt
		{
			get { return ResourceManager.GetString("OverwritePrompt", resourceCulture); }
		}

		public static string PasswordCaption
		{
			get { return ResourceManager.GetString("PasswordCaption", resourceCulture); }
		}

		public static System.Drawing.Bitmap pattern
		{
			get
			{
				object obj = ResourceManager.GetObject("pattern", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static string PicturesCaption
		{
			get { return ResourceManager.GetString("PicturesCaption", resourceCulture); }
		}

		public static string PlayCaption
		{
			get { return ResourceManager.GetString("PlayCaption", resourceCulture); }
		}

		public static System.Drawing.Bitmap playlist_imported
		{
			get
			{
				object obj = ResourceManager.GetObject("playlist_imported", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static System.Drawing.Bitmap playlist_normal
		{
			get
			{
				object obj = ResourceManager.GetObject("playlist_normal", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static System.Drawing.Bitmap playlist_purchased
		{
			get
			{
				object obj = ResourceManager.GetObject("playlist_purchased", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static string PlaylistDelete
		{
			get { return ResourceManager.GetString("PlaylistDelete", resourceCulture); }
		}

		public static string PlaylistImportConflictDialogMessage
		{
			get { return ResourceManager.GetString("PlaylistImportConflictDialogMessage", resourceCulture); }
		}

		public static string PlaylistImportConflictDialogNo
		{
			get { return ResourceManager.GetString("PlaylistImportConflictDialogNo", resourceCulture); }
		}

		public static string PlaylistImportConflictDialogTitle
		{
			get { return ResourceManager.GetString("PlaylistImportConflictDialogTitle", resourceCulture); }
		}

		public static string PlaylistImportConflictDialogYes
		{
			get { return ResourceManager.GetString("PlaylistImportConflictDialogYes", resourceCulture); }
		}

		public static string PlaylistReloading
		{
			get { return ResourceManager.GetString("PlaylistReloading", resourceCulture); }
		}

		public static string PlaylistRename
		{
			get { return ResourceManager.GetString("PlaylistRename", resourceCulture); }
		}

		public static string PlayMedia
		{
			get { return ResourceManager.GetString("PlayMedia", resourceCulture); }
		}

		public static string PleaseTryAgainLater
		{
			get { return ResourceManager.GetString("PleaseTryAgainLater", resourceCulture); }
		}

		public static string PodcastHomeUrl
		{
			get { return ResourceManager.GetString("PodcastHomeUrl", resourceCulture); }
		}

		public static System.Drawing.Bitmap PodcastIcon
		{
			get
			{
				object obj = ResourceManager.GetObject("PodcastIcon", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static string PodcastMenuItemAllowAutoDelete
		{
			get { return ResourceManager.GetString("PodcastMenuItemAllowAutoDelete", resourceCulture); }
		}

		public static string PodcastMenuItemAllowAutoDownload
		{
			get { return ResourceManager.GetString("PodcastMenuItemAllowAutoDownload", resourceCulture); }
		}

		public static string PodcastViewLoadingMessage
		{
			get { return ResourceManager.GetString("PodcastViewLoadingMessage", resourceCulture); }
		}

		public static string PodcastViewNoEpisodeWarningMessage
		{
			get { return ResourceManager.GetString("PodcastViewNoEpisodeWarningMessage", resourceCulture); }
		}

		public static string PodcastViewPodcastsToken
		{
			get { return ResourceManager.GetString("PodcastViewPodcastsToken", resourceCulture); }
		}

		public static string PodcastViewPodcastToken
		{
			get { return ResourceManager.GetString("PodcastViewPodcastToken", resourceCulture); }
		}

		public static string PodcastViewUpdateFailedDialogMessage
		{
			get { return ResourceManager.GetString("PodcastViewUpdateFailedDialogMessage", resourceCulture); }
		}

		public static string PodcastViewUpdateFailedDialogSpecificMessage
		{
			get { return ResourceManager.GetString("PodcastViewUpdateFailedDialogSpecificMessage", resourceCulture); }
		}

		public static string PodcastViewUpdateFailedDialogTitle
		{
			get { return ResourceManager.GetString("PodcastViewUpdateFailedDialogTitle", resourceCulture); }
		}

		public static string Preferences
		{
			get { return ResourceManager.GetString("Preferences", resourceCulture); }
		}

		public static System.Drawing.Bitmap publish
		{
			get
			{
				object obj = ResourceManager.GetObject("publish", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static string PublishCaption
		{
			get { return ResourceManager.GetString("PublishCaption", resourceCulture); }
		}

		public static string PublishLoginInto
		{
			get { return ResourceManager.GetString("PublishLoginInto", resourceCulture); }
		}

		public static string PublishToCaption
		{
			get { return ResourceManager.GetString("PublishToCaption", resourceCulture); }
		}

		public static string Quit
		{
			get { return ResourceManager.GetString("Quit", resourceCulture); }
		}

		public static System.Drawing.Bitmap refresh
		{
			get
			{
				object obj = ResourceManager.GetObject("refresh", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static string RefreshITunesPlaylists
		{
			get { return ResourceManager.GetString("RefreshITunesPlaylists", resourceCulture); }
		}

		public static string RefreshMenuItemCaption
		{
			get { return ResourceManager.GetString("RefreshMenuItemCaption", resourceCulture); }
		}

		public static string RefreshWMPPlaylists
		{
			get { return ResourceManager.GetString("RefreshWMPPlaylists", resourceCulture); }
		}

		public static string ReloadPlaylistOperationOnItemXofYTotal
		{
			get { return ResourceManager.GetString("ReloadPlaylistOperationOnItemXofYTotal", resourceCulture); }
		}

		public static string RemoveCaption
		{
			get { return ResourceManager.GetString("RemoveCaption", resourceCulture); }
		}

		public static string RemoveDRMDialogMessage
		{
			get { return ResourceManager.GetString("RemoveDRMDialogMessage", resourceCulture); }
		}

		public static string RemoveDRMDialogSong
		{
			get { return ResourceManager.GetString("RemoveDRMDialogSong", resourceCulture); }
		}

		public static string RemoveDRMDialogSongs
		{
			get { return ResourceManager.GetString("RemoveDRMDialogSongs", resourceCulture); }
		}

		public static string RemoveDRMDialogTitle
		{
			get { return ResourceManager.GetString("RemoveDRMDialogTitle", resourceCulture); }
		}

		public static string RemoveEpisodeMessage
		{
			get { return ResourceManager.GetString("RemoveEpisodeMessage", resourceCulture); }
		}

		public static string RemoveEpisodesMessage
		{
			get { return ResourceManager.GetString("RemoveEpisodesMessage", resourceCulture); }
		}

		public static string RemoveEpisodesTitle
		{
			get { return ResourceManager.GetString("RemoveEpisodesTitle", resourceCulture); }
		}

		public static string RemoveEpisodeTitle
		{
			get { return ResourceManager.GetString("RemoveEpisodeTitle", resourceCulture); }
		}

		public static string RemoveFromLibraryButtonLabel
		{
			get { return ResourceManager.GetString("RemoveFromLibraryButtonLabel", resourceCulture); }
		}

		public static string RemoveFromPlaylistButtonLabel
		{
			get { return ResourceManager.GetString("RemoveFromPlaylistButtonLabel", resourceCulture); }
		}

		public static string RemoveFromPlaylistMenuLabel
		{
			get { return ResourceManager.GetString("RemoveFromPlaylistMenuLabel", resourceCulture); }
		}

		public static string RemoveFromPodcastButtonLabel
		{
			get { return ResourceManager.GetString("RemoveFromPodcastButtonLabel", resourceCulture); }
		}

		public static string RemoveItemAlert
		{
			get { return ResourceManager.GetString("RemoveItemAlert", resourceCulture); }
		}

		public static string RemoveItemsAlert
		{
			get { return ResourceManager.GetString("RemoveItemsAlert", resourceCulture); }
		}

		public static string RemoveMediaListMessage
		{
			get { return ResourceManager.GetString("RemoveMediaListMessage", resourceCulture); }
		}

		public static string RemoveMediaMessage
		{
			get { return ResourceManager.GetString("RemoveMediaMessage", resourceCulture); }
		}

		public static string RemoveMediaTitle
		{
			get { return ResourceManager.GetString("RemoveMediaTitle", resourceCulture); }
		}

		public static System.Drawing.Bitmap resizerLeft
		{
			get
			{
				object obj = ResourceManager.GetObject("resizerLeft", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static System.Drawing.Bitmap resizerRight
		{
			get
			{
				object obj = ResourceManager.GetObject("resizerRight", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static string RestoreDefault
		{
			get { return ResourceManager.GetString("RestoreDefault", resourceCulture); }
		}

		public static string RestoreDeletedMedia
		{
			get { return ResourceManager.GetString("RestoreDeletedMedia", resourceCulture); }
		}

		public static string RestoreDeletedOperationOnItemXofYTotal
		{
			get { return ResourceManager.GetString("RestoreDeletedOperationOnItemXofYTotal", resourceCulture); }
		}

		public static string RestoringMedia
		{
			get { return ResourceManager.GetString("RestoringMedia", resourceCulture); }
		}

		public static System.Drawing.Bitmap RightScrollArrow_original
		{
			get
			{
				object obj = ResourceManager.GetObject("RightScrollArrow_original", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static System.Drawing.Bitmap scaletofit
		{
			get
			{
				object obj = ResourceManager.GetObject("scaletofit", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static string ScanForMissingMedia
		{
			get { return ResourceManager.GetString("ScanForMissingMedia", resourceCulture); }
		}

		public static string SearchAny
		{
			get { return ResourceManager.GetString("SearchAny", resourceCulture); }
		}

		public static string SelectAllCaption
		{
			get { return ResourceManager.GetString("SelectAllCaption", resourceCulture); }
		}

		public static string SelectCaption
		{
			get { return ResourceManager.GetString("SelectCaption", resourceCulture); }
		}

		public static string SelectMusicFolderCaption
		{
			get { return ResourceManager.GetString("SelectMusicFolderCaption", resourceCulture); }
		}

		public static string SelectPicturesFolderCaption
		{
			get { return ResourceManager.GetString("SelectPicturesFolderCaption", resourceCulture); }
		}

		public static string SelectVideosFolderCaption
		{
			get { return ResourceManager.GetString("SelectVideosFolderCaption", resourceCulture); }
		}

		public static string SendCaption
		{
			get { return ResourceManager.GetString("SendCaption", resourceCulture); }
		}

		public static string SendMediaToFriend
		{
			get { return ResourceManager.GetString("SendMediaToFriend", resourceCulture); }
		}

		public static string ShowContactsFrom
		{
			get { return ResourceManager.GetString("ShowContactsFrom", resourceCulture); }
		}

		public static string ShowInPlaylist
		{
			get { return ResourceManager.GetString("ShowInPlaylist", resourceCulture); }
		}

		public static string ShowInWindowsExplorer
		{
			get { return ResourceManager.GetString("ShowInWindowsExplorer", resourceCulture); }
		}

		public static string SkipButtonLabel
		{
			get { return ResourceManager.GetString("SkipButtonLabel", resourceCulture); }
		}

		public static System.Drawing.Bitmap SpeakerThumb
		{
			get
			{
				object obj = ResourceManager.GetObject("SpeakerThumb", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static string StartupProgressMessageLoading
		{
			get { return ResourceManager.GetString("StartupProgressMessageLoading", resourceCulture); }
		}

		public static string StartupProgressMessageLoadingDone
		{
			get { return ResourceManager.GetString("StartupProgressMessageLoadingDone", resourceCulture); }
		}

		public static string StartupProgressMessageScanning
		{
			get { return ResourceManager.GetString("StartupProgressMessageScanning", resourceCulture); }
		}

		public static string StoreBuyCaption
		{
			get { return ResourceManager.GetString("StoreBuyCaption", resourceCulture); }
		}

		public static string StorePurchaseConfirmationInstructions
		{
			get { return ResourceManager.GetString("StorePurchaseConfirmationInstructions", resourceCulture); }
		}

		public static string StorePurchaseConfirmationMessage
		{
			get { return ResourceManager.GetString("StorePurchaseConfirmationMessage", resourceCulture); }
		}

		public static string SubscribeMenuCaption
		{
			get { return ResourceManager.GetString("SubscribeMenuCaption", resourceCulture); }
		}

		public static string SubscriptionDialogCaption
		{
			get { return ResourceManager.GetString("SubscriptionDialogCaption", resourceCulture); }
		}

		public static string SubscriptionsCaption
		{
			get { return ResourceManager.GetString("SubscriptionsCaption", resourceCulture); }
		}

		public static string SubscriptionViewLoadingMessage
		{
			get { return ResourceManager.GetString("SubscriptionViewLoadingMessage", resourceCulture); }
		}

		public static string SuccessfullySynced
		{
			get { return ResourceManager.GetString("SuccessfullySynced", resourceCulture); }
		}

		public static string Sync
		{
			get { return ResourceManager.GetString("Sync", resourceCulture); }
		}

		public static System.Drawing.Bitmap sync_fixed
		{
			get
			{
				object obj = ResourceManager.GetObject("sync_fixed", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static string SyncCanceled
		{
			get { return ResourceManager.GetString("SyncCanceled", resourceCulture); }
		}

		public static string SyncCanceling
		{
			get { return ResourceManager.GetString("SyncCanceling", resourceCulture); }
		}

		public static string SyncCaption
		{
			get { return ResourceManager.GetString("SyncCaption", resourceCulture); }
		}

		public static string SyncCreating
		{
			get { return ResourceManager.GetString("SyncCreating", resourceCulture); }
		}

		public static string SyncErrors
		{
			get { return ResourceManager.GetString("SyncErrors", resourceCulture); }
		}

		public static string SyncFailedMessage
		{
			get { return ResourceManager.GetString("SyncFailedMessage", resourceCulture); }
		}

		public static string SynchDisabledReason
		{
			get { return ResourceManager.GetString("SynchDisabledReason", resourceCulture); }
		}

		public static string SyncImporting
		{
			get { return ResourceManager.GetString("SyncImporting", resourceCulture); }
		}

		public static string SyncMusic
		{
			get { return ResourceManager.GetString("SyncMusic", resourceCulture); }
		}

		public static string SyncMusicLabel
		{
			get { return ResourceManager.GetString("SyncMusicLabel", resourceCulture); }
		}

		public static string SyncMusicLabelAllMusic
		{
			get { return ResourceManager.GetString("SyncMusicLabelAllMusic", resourceCulture); }
		}

		public static string SyncMusicLabelSelectedPlaylists
		{
			get { return ResourceManager.GetString("SyncMusicLabelSelectedPlaylists", resourceCulture); }
		}

		public static string SyncOnStart
		{
			get { return ResourceManager.GetString("SyncOnStart", resourceCulture); }
		}

		public static string SyncPictures
		{
			get { return ResourceManager.GetString("SyncPictures", resourceCulture); }
		}

		public static string SyncPicturesLabel
		{
			get { return ResourceManager.GetString("SyncPicturesLabel", resourceCulture); }
		}

		public static string SyncPicturesLabelAllPictures
		{
			get { return ResourceManager.GetString("SyncPicturesLabelAllPictures", resourceCulture); }
		}

		public static string SyncPicturesLabelSelectedFolders
		{
			get { return ResourceManager.GetString("SyncPicturesLabelSelectedFolders", resourceCulture); }
		}

		public static string SyncPlanning
		{
			get { return ResourceManager.GetString("SyncPlanning", resourceCulture); }
		}

		public static string SyncPlaylist
		{
			get { return ResourceManager.GetString("SyncPlaylist", resourceCulture); }
		}

		public static string SyncPodcast
		{
			get { return ResourceManager.GetString("SyncPodcast", resourceCulture); }
		}

		public static string SyncRemoving
		{
			get { return ResourceManager.GetString("SyncRemoving", resourceCulture); }
		}

		public static string SyncSubscriptions
		{
			get { return ResourceManager.GetString("SyncSubscriptions", resourceCulture); }
		}

		public static string SyncSubscriptionsLabel
		{
			get { return ResourceManager.GetString("SyncSubscriptionsLabel", resourceCulture); }
		}

		public static string SyncSubscriptionsLabelAllSubscriptions
		{
			get { return ResourceManager.GetString("SyncSubscriptionsLabelAllSubscriptions", resourceCulture); }
		}

		public static string SyncSubscriptionsLabelSelectedSubscriptions
		{
			get { return ResourceManager.GetString("SyncSubscriptionsLabelSelectedSubscriptions", resourceCulture); }
		}

		public static string SyncSyncing
		{
			get { return ResourceManager.GetString("SyncSyncing", resourceCulture); }
		}

		public static string SyncUpdating
		{
			get { return ResourceManager.GetString("SyncUpdating", resourceCulture); }
		}

		public static string SyncVideos
		{
			get { return ResourceManager.GetString("SyncVideos", resourceCulture); }
		}

		public static string SyncVideosLabel
		{
			get { return ResourceManager.GetString("SyncVideosLabel", resourceCulture); }
		}

		public static string SyncVideosLabelAllVideos
		{
			get { return ResourceManager.GetString("SyncVideosLabelAllVideos", resourceCulture); }
		}

		public static string SyncVideosLabelSelectedFolders
		{
			get { return ResourceManager.GetString("SyncVideosLabelSelectedFolders", resourceCulture); }
		}

		public static string SyncViewBottomPanelColor
		{
			get { return ResourceManager.GetString("SyncViewBottomPanelColor", resourceCulture); }
		}

		public static string SyncWaitingCaption
		{
			get { return ResourceManager.GetString("SyncWaitingCaption", resourceCulture); }
		}

		public static string TechnicalSupportFeedback
		{
			get { return ResourceManager.GetString("TechnicalSupportFeedback", resourceCulture); }
		}

		public static string TermsOfUseLink
		{
			get { return ResourceManager.GetString("TermsOfUseLink", resourceCulture); }
		}

		public static System.Drawing.Bitmap thumbnail
		{
			get
			{
				object obj = ResourceManager.GetObject("thumbnail", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static string ThumbnailSizeCaption
		{
			get { return ResourceManager.GetString("ThumbnailSizeCaption", resourceCulture); }
		}

		public static System.Drawing.Bitmap trash_20x20
		{
			get
			{
				object obj = ResourceManager.GetObject("trash_20x20", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static string UnableConnectToRemoteServer
		{
			get { return ResourceManager.GetString("UnableConnectToRemoteServer", resourceCulture); }
		}

		public static string UnableToOpenLink
		{
			get { return ResourceManager.GetString("UnableToOpenLink", resourceCulture); }
		}

		public static string UnhandledImageMessage
		{
			get { return ResourceManager.GetString("UnhandledImageMessage", resourceCulture); }
		}

		public static System.Drawing.Bitmap unsubscribe
		{
			get
			{
				object obj = ResourceManager.GetObject("unsubscribe", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static string UnsubscribeMenuItemCaption
		{
			get { return ResourceManager.GetString("UnsubscribeMenuItemCaption", resourceCulture); }
		}

		public static string UnsupportedLink
		{
			get { return ResourceManager.GetString("UnsupportedLink", resourceCulture); }
		}

		public static string UpgradeChecking
		{
			get { return ResourceManager.GetString("UpgradeChecking", resourceCulture); }
		}

		public static string UpgradeCurrentlyNotAvailable
		{
			get { return ResourceManager.GetString("UpgradeCurrentlyNotAvailable", resourceCulture); }
		}

		public static string UpgradeNotAvailableCaption
		{
			get { return ResourceManager.GetString("UpgradeNotAvailableCaption", resourceCulture); }
		}

		public static string Upload
		{
			get { return ResourceManager.GetString("Upload", resourceCulture); }
		}

		public static string UserNameSpecialCharactersAlert
		{
			get { return ResourceManager.GetString("UserNameSpecialCharactersAlert", resourceCulture); }
		}

		public static string UserNameTooLongAlert
		{
			get { return ResourceManager.GetString("UserNameTooLongAlert", resourceCulture); }
		}

		public static string UserProfileAvatarCaption
		{
			get { return ResourceManager.GetString("UserProfileAvatarCaption", resourceCulture); }
		}

		public static string Various
		{
			get { return ResourceManager.GetString("Various", resourceCulture); }
		}

		public static string VariousShort
		{
			get { return ResourceManager.GetString("VariousShort", resourceCulture); }
		}

		public static string VideoLowercase
		{
			get { return ResourceManager.GetString("VideoLowercase", resourceCulture); }
		}

		public static string Videos
		{
			get { return ResourceManager.GetString("Videos", resourceCulture); }
		}

		public static string VideosCaption
		{
			get { return ResourceManager.GetString("VideosCaption", resourceCulture); }
		}

		public static System.Drawing.Bitmap view
		{
			get
			{
				object obj = ResourceManager.GetObject("view", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		public static string ViewCaption
		{
			get { return ResourceManager.GetString("ViewCaption", resourceCulture); }
		}

		public static string ViewModeCaption
		{
			get { return ResourceManager.GetString("ViewModeCaption", resourceCulture); }
		}

		public static string ViewPictures
		{
			get { return ResourceManager.GetString("ViewPictures", resourceCulture); }
		}

		public static string VisitSupportForum
		{
			get { return ResourceManager.GetString("VisitSupportForum", resourceCulture); }
		}

		public static string WifiDeviceLogout
		{
			get { return ResourceManager.GetString("WifiDeviceLogout", resourceCulture); }
		}

		public static string WindowsLive
		{
			get { return ResourceManager.GetString("WindowsLive", resourceCulture); }
		}

		public static string Yahoo
		{
			get { return ResourceManager.GetString("Yahoo", resourceCulture); }
		}
	}
}
