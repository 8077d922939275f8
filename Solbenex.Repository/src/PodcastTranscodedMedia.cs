/*
 * Presents a transcoded file as a podcast episode by pairing the file path with the original
 * IPodcastMedia. The base class receives both the path and the episode, and every podcast member
 * here reads from or forwards to that same episode, so the details shown never come from the
 * transcoded file.
 */
using System;

namespace Solbenex.Repository
{
    /// <summary>
    /// A transcoded copy of a podcast episode; the episode's details are those of the original.
    /// </summary>
    public class PodcastTranscodedMedia : TranscodedMedia, IPodcastMedia
    {
        private readonly IPodcastMedia podcastMedia;

        public PodcastTranscodedMedia(IPodcastMedia podcastMedia, string filePath)
            : base(filePath, podcastMedia)
        {
            this.podcastMedia = podcastMedia;
        }

        public string Synopsis
        {
            get { return podcastMedia.Synopsis; }
        }

        public int Duration
        {
            get { return podcastMedia.Duration; }
        }

        public DateTime PublicationDate
        {
            get { return podcastMedia.PublicationDate; }
        }

        public string ThumbnailUri
        {
            get { return podcastMedia.ThumbnailUri; }
        }

        public string Author
        {
            get { return podcastMedia.Author; }
        }

        public string SourceUri
        {
            get { return podcastMedia.SourceUri; }
        }

        public string ContentType
        {
            get { return podcastMedia.ContentType; }
        }

        public void MakeShallow(bool isUserInitiated)
        {
            // Forwards to the original episode, so it acts on the source item and not on the
            // transcoded file.
            podcastMedia.MakeShallow(isUserInitiated);
        }
    }
}
