namespace Solbenex.Repository {
	using System;
	using System.Globalization;

    using Solbenex.Components.Common;
    using Solbenex.PersistentMediaLibrary;


    /// <summary>
    /// Represents a media link to be imported into one of the media repositories
    /// </summary>
   public class PLImportInfo : IImportInfo {
        #region instance variables
        private readonly PersistentLibraryRepository persistentLibraryRepository;
        private IMedia media;
        #endregion
        #region properties
        /// <summary>
        /// All settable properties below read and write through this object.
        /// </summary>
        internal Solbenex.PersistentMediaLibrary.ImportData ImportData { get; private set; }
        #endregion
        #region public methods
        /// <summary>
		/// Constructor
		/// </summary>
	    public PLImportInfo(ImportData importData, PersistentLibraryRepository persistentLibraryRepository) {
			ImportData					= importData;
	        this.persistentLibraryRepository = persistentLibraryRepository;
	    }
		/// <summary>
		/// Default constructor
		/// </summary>
		public PLImportInfo() {
			// The repository stays null here; the podcast branch of Media depends on it.
			ImportData		= new ImportData();
	    }
        #endregion
        #region IImportInfo interface
        /// <summary>
		/// Gets the unique identifier.
		/// </summary>
		/// <value>The unique identifier.</value>
		public int Id {
			get { return ImportData.Id; }
		}
		/// <summary>
		/// Gets or sets the type of the import link.
		/// </summary>
		/// <value>The type of the import link.</value>
		public ImportType ImportType {
			get { return ImportData.ImportType; }
			set { ImportData.ImportType = value; }
		}
		/// <summary>
		/// Gets or sets the import link kind.
		/// </summary>
		/// <value>The kind of the import link.</value>
		public ImportKind ImportKind {
			get { return ImportData.ImportKind; }
			set { ImportData.ImportKind = value; }
		}
		/// <summary>
		/// Gets the download URI.
		/// </summary>
		/// <value>The URI.</value>
		public string Uri {
			get { return ImportData.Uri; }
			set { ImportData.Uri = value; }
		}
		/// <summary>
		/// Gets the download percentage.
		/// </summary>
		/// <value>The download percentage.</value>
		public int DownloadPercent {
			get { return ImportData.DownloadPercent; }
			set { ImportData.DownloadPercent = value; }
		}
		/// <summary>
		/// Gets the download folder.
		/// </summary>
		/// <value>The download folder.</value>
		public string DownloadFolder {
			get { return ImportData.DownloadFolder; }
			set { ImportData.DownloadFolder = value; }
		}
		/// <summary>
		/// Gets the name of the file.
		/// </summary>
		/// <value>The name of the file.</value>
		public string Filename {
			get { return ImportData.Filename; }
			set { ImportData.Filename = value; }
		}
		/// <summary>
		/// Gets the media type.
		/// </summary>
		/// <value>The type.</value>
		public MediaType Type {
			get { return ImportData.Type; }
			set { ImportData.Type = value; }
		}
		/// <summary>
		/// Gets the type of the media.
		/// </summary>
		/// <value>The type of the media.</value>
		public IMedia Media {
			get {
				// Resolved once and then cached. Podcast kinds look up the episode by media id;
				// other kinds wrap the stored data.
				if (media == null && ImportData.MediaData != null) {
					if(ImportKind == ImportKind.PodcastEpisode || ImportKind == ImportKind.PodcastEpisodeUserInitiated) {
						media = ((IPodcastRepository)persistentLibraryRepository).GetEpisodeByMediaId(ImportData.MediaData.Id);
					} else {
						media = new PLMedia(ImportData.MediaData, persistentLibraryRepository);
					}
				}
				return media;
			}
			set {
				// Only a PLMedia or null is accepted; any other IMedia throws
				// InvalidCastException.
				ImportData.MediaData = ((value != null) ? ((PLMedia) value).MediaData : null);
				media = value;
			}
		}
		/// <summary>
		/// Gets the display name.
		/// </summary>
		/// <value>The display name.</value>
		public string DisplayName {
			get {
				// Gives "Artist - Title", the title alone, or the file name when there is no
				// title.
				string displayName = Filename;
				if(ImportData.MediaData != null && ImportData.MediaData.Metadata != null && !String.IsNullOrEmpty(ImportData.MediaData.Metadata.Title)) {
			       displayName = ImportData.MediaData.Metadata.Title;
                   if(!String.IsNullOrEmpty(ImportData.MediaData.Metadata.Artist)) {
                       displayName = String.Format("{0} - {1}", ImportData.MediaData.Metadata.Artist, displayName);
                   }
				}
				return displayName;
			}
		}
		#region ICopyProgress interface
		/// <summary>
		/// Gets or sets the current media or file size being copied.
		/// </summary>
		/// <value>The size of the current copy.</value>
		public long CurrentDownload { get; set; }
		/// <summary>
		/// Gets or sets the total media or file size being copied.
		/// </summary>
		/// <value>The total copy.</value>
		public long TotalDownload { get; set; }
		/// <summary>
		/// Gets the progress information.
		/// </summary>
		/// <value>The progress info.</value>
		public string ProgressInfo {
			get {
				String retval = String.Empty;
				
				// Empty until both the current and total sizes are positive.
				if ((CurrentDownload > 0) && (TotalDownload > 0))
				{
				    retval = String.Format(CultureInfo.CurrentUICulture.NumberFormat, "{0} of {1}", FormatDataSize(CurrentDownload), FormatDataSize(TotalDownload));
				}

				return retval;
			}
		}
		#endregion
		#endregion
		#region private
		private static string FormatDataSize(long dataValue) {
			double convertedValue = dataValue;
			string Metric = "Bytes";
			// The unit changes at 512, not 1024. "#.0" drops a leading zero: 300 gives "300.0
			// Bytes", 600 gives ".6 kB". There is no unit above MB, so 2 GB shows as "2048.0 MB".
			if( convertedValue >= 512 ) {
				convertedValue /= 1024.0;
				Metric = "kB";
				if( convertedValue >= 512 ) {
					convertedValue /= 1024.0;
					Metric = "MB";
				}
			}
		    return String.Format(CultureInfo.CurrentUICulture.NumberFormat, "{0:#.0} {1}", convertedValue, Metric);
		}
		#endregion
    }
}
