/*
 * Presents a podcast episode row as library media, reading the episode fields from the row and
 * handing shallow-copying to the podcast repository. The episode and repository are cast to
 * MediaData and PersistentLibraryRepository for the base class, so both need those runtime types.
 * Status starts as Downloaded when the episode has a real location, and Missing is refused for
 * episodes without one. A comparer orders episodes by publication date.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;

namespace Solbenex.Repository
{
	internal class PLPodcastMedia : PLMedia, IPodcastMedia
	{
		private readonly IPodcastRepository podcastRepository;

		internal PLPodcastMedia(IPodcastEpisodeData podcastEpisode, IPodcastRepository podcastRepository)
			: base((MediaData)podcastEpisode, (PersistentLibraryRepository)podcastRepository)
		{
			this.podcastRepository = podcastRepository;
            // A fake URI means the episode has no real location, so it starts as None.
            Status = CanLocateMedia((MediaData)podcastEpisode) ? MediaStatus.Downloaded : MediaStatus.None;
		}

		public override string Title
		{
			get { return ((IPodcastEpisodeData)MediaData).Title; }
		}

		public void MakeShallow(bool isUserInitiated)
		{
			// A user-initiated call always clears AllowAutoDelete; otherwise its current value is
			// kept.
			AllowAutoDelete = AllowAutoDelete && !isUserInitiated;
			podcastRepository.MakeShallow(this);
		}

		#region IPodcastEpisodeMD
		public string Synopsis
		{
			get { return ((IPodcastEpisodeData)MediaData).Synopsis; }
		}

		public int Duration
		{
			get { return ((IPodcastEpisodeData)MediaData).Duration; }
		}

		public DateTime PublicationDate
		{
			get { return ((IPodcastEpisodeData)MediaData).PublicationDate; }
		}

		public string ThumbnailUri
		{
			get { return ((IPodcastEpisodeData)MediaData).ThumbnailUri; }
		}

		public string Author
		{
			get { return ((IPodcastEpisodeData)MediaData).Author; }
		}

		public string ContentType
		{
			get { return ((IPodcastEpisodeData)MediaData).ContentType; }
		}

		public string SourceUri
		{
			get { return ((IPodcastEpisodeData)MediaData).SourceUri; }
		}

        public override bool CanRead
        {
            // Unlike the base class, reading needs an existing local or network file.
            get { return MediaUtil.IsLocalOrNetworkExistingFile(this); }
        }

        public override bool CanLocate
        {
            get
            {
                return CanLocateMedia(MediaData);
            }
        }

        private static bool CanLocateMedia(MediaData mediaData)
        {
            if (PLImporterUtil.HasFakeUri(mediaData))
            {
                return false;
            }
            return true;
        }

	    public override MediaStatus Status
	    {
	        get { return base.Status; }
	        set
            {
                // Missing is accepted only when the episode has a real location. For an episode
                // without one, an assignment of Missing is dropped and the status stays as it was.
                if (value != MediaStatus.Missing || GetStatus() == MediaStatus.Downloaded)
                {
                    base.Status = value;
                }
            }
	    }

        private MediaStatus GetStatus()
        {
            if (!CanLocateMedia(MediaData))
            {
                return MediaStatus.None;
            }
            return MediaStatus.Downloaded;
        }

	    /// <summary>
	    /// Replaces the base OpenRead, so a failed open here never changes Status. A file that
	    /// doesn't exist throws a plain Exception, and the file opens read-only with shared read
	    /// access.
	    /// </summary>
	    public override Stream OpenRead()
        {
            if (!MediaUtil.IsLocalOrNetworkExistingFile(this))
            {
                throw new Exception();
            }
            string file = MediaUtil.GetFile(this);
            return File.Open(file, FileMode.Open, FileAccess.Read, FileShare.Read);
        }
		#endregion

		protected override IMetadata MediaMetadata
		{
			get
			{
				// The episode's own title replaces any stored title; a null from the base, meaning
				// generation was requested, is passed through.
				IMetadata meta = base.MediaMetadata;
                if (meta != null)
                {
                    meta.Title = Title;
                }
                return meta;
			}
		}

        public override string ToString()
        {
            return String.Format(CultureInfo.InvariantCulture, "Episode Id:{0}, Title:{1}, Status:{2}", Id, Title, Status);
        }
	}

	public class EpisodePublishDateSorter : IComparer<IPodcastMedia>
	{
		/// <summary>
		/// A null episode counts as DateTime.MinValue, so an ascending sort puts it before every
		/// dated episode.
		/// </summary>
		public int Compare(IPodcastMedia x, IPodcastMedia y)
		{
            DateTime episodeX = x != null ? x.PublicationDate : DateTime.MinValue;
            DateTime episodeY = y != null ? y.PublicationDate : DateTime.MinValue;
		    return episodeX.CompareTo(episodeY);
		}
	}
}
