/*
 * Serves podcast details for a media item by reading them from the media record handed to the base
 * constructor; the base class supplies the shared proxy behaviour.
 */
using System;

namespace Solbenex.Repository {
	internal class ProxyPodcastMedia : ProxyMedia, IPodcastMedia
	{
		/// <summary>
		/// All three arguments go straight to the base; no podcast-specific state is held here.
		/// </summary>
		public ProxyPodcastMedia (MediaRecord mediaRecord, IMedia realMedia, ProxyMediaRepository mediaRepository)
			: base (mediaRecord, realMedia, mediaRepository) {
		}

		/// <summary>
		/// Each getter reads the record on every access rather than caching.
		/// </summary>
		public string Synopsis { get { return mediaRecord.Synopsis; } }
		public int Duration { get { return (int)mediaRecord.Duration; } }

		public DateTime PublicationDate { get { return mediaRecord.PublicationDate; } }
		public string ThumbnailUri { get { return mediaRecord.ThumbnailUrl; } }
		public string Author { get { return mediaRecord.Author; } }
		public string SourceUri { get { return mediaRecord.SourceUri; } }
		public string ContentType { get { return mediaRecord.ContentType; } }

		public void MakeShallow (bool isUserInitiated)
		{
			throw new NotImplementedException ();
		}

	}
}
