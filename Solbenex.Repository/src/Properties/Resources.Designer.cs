namespace Solbenex.Repository.Properties
{
	/// <summary>
	/// A strongly-typed resource class, for looking up localized strings, etc.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
	[System.Diagnostics.DebuggerNonUserCode]
	internal class Resources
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
		internal static System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (object.ReferenceEquals(resourceMan, null))
				{
					System.Resources.ResourceManager temp = new System.Resources.ResourceManager("Solbenex.Repository.Properties.Resources", typeof(Resources).Assembly);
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
		internal static System.Globalization.CultureInfo Culture
		{
			get { return resourceCulture; }
			set { resourceCulture = value; }
		}

		internal static System.Drawing.Bitmap airsync_16
		{
			get
			{
				object obj = ResourceManager.GetObject("airsync_16", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		internal static System.Drawing.Bitmap DefaultAlbumThumbnail
		{
			get
			{
				object obj = ResourceManager.GetObject("DefaultAlbumThumbnail", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		internal static System.Drawing.Bitmap DefaultAudioThumbnail
		{
			get
			{
				object obj = ResourceManager.GetObject("DefaultAudioThumbnail", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		internal static System.Drawing.Bitmap DefaultImageThumbnail
		{
			get
			{
				object obj = ResourceManager.GetObject("DefaultImageThumbnail", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		internal static System.Drawing.Bitmap DefaultPodcastThumbnail
		{
			get
			{
				object obj = ResourceManager.GetObject("DefaultPodcastThumbnail", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		internal static System.Drawing.Bitmap DefaultVideoThumbnail
		{
			get
			{
				object obj = ResourceManager.GetObject("DefaultVideoThumbnail", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		internal static System.Drawing.Bitmap device_generic_16x16
		{
			get
			{
				object obj = ResourceManager.GetObject("device_generic_16x16", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		internal static System.Drawing.Bitmap device_generic_48x48
		{
			get
			{
				object obj = ResourceManager.GetObject("device_generic_48x48", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		internal static System.Drawing.Bitmap device_iphone_16x16
		{
			get
			{
				object obj = ResourceManager.GetObject("device_iphone_16x16", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		internal static System.Drawing.Bitmap device_iphone_48x48
		{
			get
			{
				object obj = ResourceManager.GetObject("device_iphone_48x48", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		internal static System.Drawing.Bitmap device_ipod_16x16
		{
			get
			{
				object obj = ResourceManager.GetObject("device_ipod_16x16", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		internal static System.Drawing.Bitmap device_ipod_48x48
		{
			get
			{
				object obj = ResourceManager.GetObject("device_ipod_48x48", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		internal static string GenericDevice
		{
			get { return ResourceManager.GetString("GenericDevice", resourceCulture); }
		}

		internal static string ImagesLoadingStatus
		{
			get { return ResourceManager.GetString("ImagesLoadingStatus", resourceCulture); }
		}

		internal static string ImportInfoLoadingStatus
		{
			get { return ResourceManager.GetString("ImportInfoLoadingStatus", resourceCulture); }
		}

		internal static string ItemXofY
		{
			get { return ResourceManager.GetString("ItemXofY", resourceCulture); }
		}

		internal static string ITunesLoadingStatus
		{
			get { return ResourceManager.GetString("ITunesLoadingStatus", resourceCulture); }
		}

		internal static string ITunesPlaylistLoadingStatus
		{
			get { return ResourceManager.GetString("ITunesPlaylistLoadingStatus", resourceCulture); }
		}

		internal static string MediaLoadingStatus
		{
			get { return ResourceManager.GetString("MediaLoadingStatus", resourceCulture); }
		}

		internal static string MusicLoadingStatus
		{
			get { return ResourceManager.GetString("MusicLoadingStatus", resourceCulture); }
		}

		internal static System.Drawing.Bitmap playlist_normal
		{
			get
			{
				object obj = ResourceManager.GetObject("playlist_normal", resourceCulture);
				return (System.Drawing.Bitmap)obj;
			}
		}

		internal static string ThumbnailFileFilter
		{
			get { return ResourceManager.GetString("ThumbnailFileFilter", resourceCulture); }
		}

		internal static string Unavailable
		{
			get { return ResourceManager.GetString("Unavailable", resourceCulture); }
		}

		internal static string UpgradeProgressAlbumUpdates
		{
			get { return ResourceManager.GetString("UpgradeProgressAlbumUpdates", resourceCulture); }
		}

		internal static string UpgradeProgressApplyingAlbumUpdates
		{
			get { return ResourceManager.GetString("UpgradeProgressApplyingAlbumUpdates", resourceCulture); }
		}

		internal static string UpgradeProgressCollatingAlbums
		{
			get { return ResourceManager.GetString("UpgradeProgressCollatingAlbums", resourceCulture); }
		}

		internal static string UpgradeProgressPreparingUpdates
		{
			get { return ResourceManager.GetString("UpgradeProgressPreparingUpdates", resourceCulture); }
		}

		internal static string UpgradeProgressStartingAlbumUpgrade
		{
			get { return ResourceManager.GetString("UpgradeProgressStartingAlbumUpgrade", resourceCulture); }
		}

		internal static string VideosLoadingStatus
		{
			get { return ResourceManager.GetString("VideosLoadingStatus", resourceCulture); }
		}

		internal static string WMPLoadingStatus
		{
			get { return ResourceManager.GetString("WMPLoadingStatus", resourceCulture); }
		}

		internal static string WMPPlaylistLoadingStatus
		{
			get { return ResourceManager.GetString("WMPPlaylistLoadingStatus", resourceCulture); }
		}
	}
}
