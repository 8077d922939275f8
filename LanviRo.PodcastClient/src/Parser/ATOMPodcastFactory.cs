/*
 * Turns an Atom feed held in a stream into podcast data. The stream is rewound and parsed as
 * UTF-8, and feed-level fields are copied onto a new podcast. Each entry becomes an episode only
 * when one of its links points to an audio or video file. Parse failures are logged and yield
 * null, as does a feed without entries or a title. Fallback dates all use one truncated "now"
 * taken per call, so every episode built in one call shares the same added and modification dates.
 */
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Text;
using Argotic.Common;
using Argotic.Syndication;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;

namespace LanviRo.PodcastClient.Parser
{
	internal class ATOMPodcastFactory : IPodcastFactory
	{
        public IPodcastData CreatePodcast(Stream podcastStream, Uri podcastUrl)
		{
            AtomFeed atom = new AtomFeed();
            
            try
            {
                SyndicationResourceLoadSettings loadSettings = new SyndicationResourceLoadSettings();
                loadSettings.CharacterEncoding = Encoding.UTF8;

                // The stream is filled before it is passed in, which leaves its position at the
                // end; without rewinding, Load would read nothing.
                podcastStream.Seek(0, SeekOrigin.Begin);
                atom.Load(podcastStream, loadSettings);
            }
            catch (Exception ex)
            {
                ErrorLog.Default.WriteError(ex, "Error while attempting to parse podcast from " + podcastUrl.AbsoluteUri);
                return null;
            }

            // A feed with no entry list or an empty title produces no podcast at all, rather than
            // an empty one.
            if (atom.Entries == null || atom.Title == null || String.IsNullOrEmpty(atom.Title.Content))
            {
                return null;
            }

            Podcast podcast = new Podcast();

            DateTime now = ParserUtilities.Now();
            // A missing or sentinel update time falls back to the current second.
            podcast.LastUpdate = ParserUtilities.IsValidDate(atom.UpdatedOn) ? atom.UpdatedOn : now;

            podcast.Url = podcastUrl.AbsoluteUri;
            podcast.Name = atom.Title.Content;
            podcast.Description = atom.Subtitle != null ? atom.Subtitle.Content : null;
            podcast.Lang = atom.Language != null ? atom.Language.Name : null;
            // Only the first feed link is considered, and only when its URI is absolute; a
            // relative first link gives no homepage even if later links are absolute.
            podcast.Homepage = (atom.Links != null) && (atom.Links.Count > 0) && (atom.Links[0] != null) &&
                (atom.Links[0].Uri != null) && (atom.Links[0].Uri.IsAbsoluteUri) ? atom.Links[0].Uri.AbsoluteUri : null;
            podcast.Image = CreatePodcastThumbnail(atom);
            // Each parse gets a fresh random import id, so parsing the same feed twice yields two
            // different ids.
            podcast.ImportId = Guid.NewGuid().ToString();
            podcast.Author = GetAuthor(atom.Authors, atom.Contributors);

            foreach (AtomEntry atomEntry in atom.Entries)
            {
                if ((atomEntry.Title == null) || String.IsNullOrEmpty(atomEntry.Title.Content) || 
                    (atomEntry.Links == null) || (atomEntry.Links.Count < 0))
                {
                    continue;
                }

                PodcastEpisode episode = new PodcastEpisode();

                episode.Title = HtmlHelper.StripTags(atomEntry.Title.Content, true, true);
                episode.Synopsis = atomEntry.Summary != null ? HtmlHelper.StripTags(atomEntry.Summary.Content, true, true) : null;

                episode.PublicationDate = ParserUtilities.IsValidDate(atomEntry.PublishedOn) ? atomEntry.PublishedOn : now;
                episode.Author = GetAuthor(atomEntry.Authors, atomEntry.Contributors);
                episode.Duration = 0;
                episode.ModificationDate = now;
                episode.AddedDate = now;
                episode.Deleted = false;

                // Every built episode gets a fresh placeholder media URI, including entries that
                // are later dropped for lacking a source.
                episode.Uri = PLImporterUtil.MakeFakeMediaDataUri().ToString();

                // Links are scanned in order, and later matches overwrite earlier ones. With two
                // audio links, the second becomes the source; picture links set the thumbnail the
                // same way.
                foreach (AtomLink atomLink in atomEntry.Links)
                {
                    if ((atomLink.Uri == null) || (! atomLink.Uri.IsAbsoluteUri))
                    {
                        continue;
                    }

                    // The type is derived from the URI path only, not from the link's declared
                    // content type.
                    MediaType mediaType = MetadataUtil.MediaTypeFromFile(atomLink.Uri.AbsolutePath);
                    if (mediaType == MediaType.Audio || mediaType == MediaType.Video)
                    {
                        episode.SourceUri = atomLink.Uri.AbsoluteUri;
                        episode.Type = mediaType;
                        episode.ContentType = atomLink.ContentType;
                    }
                    else if (mediaType == MediaType.Picture)
                    {
                        episode.ThumbnailUri = atomLink.Uri.AbsoluteUri;
                    }
                }

                // Entries with no audio or video link are dropped instead of being added without a
                // source.
                if (!String.IsNullOrEmpty(episode.SourceUri))
                {
                    podcast.Add(episode);
                }
            }

            return podcast;
        }

        /// <summary>
        /// Returns the first author's name. The first contributor's name is used only when no
        /// author name was found; an empty list or a null first element counts as none.
        /// </summary>
        private string GetAuthor(Collection<AtomPersonConstruct> authors, Collection<AtomPersonConstruct> contributors)
        {
            string author = (authors != null) && (authors.Count > 0) && (authors[0] != null) ? authors[0].Name : null;
            author = (author == null) && (contributors != null) && (contributors.Count > 0) && (contributors[0] != null) ? contributors[0].Name : author;
            return author;
        }

        /// <summary>
        /// Prefers the logo over the icon as the image. The caption is the first feed link's title,
        /// falling back to the feed title when that title is empty.
        /// </summary>
        private static PodcastThumbnail CreatePodcastThumbnail(AtomFeed atom)
        {
            Uri imageUri = null;
            string title = atom.Title.Content;
            Uri link = null;

            if (atom.Logo != null && atom.Logo.Uri != null && atom.Logo.Uri.IsAbsoluteUri)
            {
                imageUri = atom.Logo.Uri;
            }
            else if (atom.Icon != null && atom.Icon.Uri != null && atom.Icon.Uri.IsAbsoluteUri)
            {
                imageUri = atom.Icon.Uri;
            }

            if ((atom.Links != null) && (atom.Links.Count > 0) && (atom.Links[0] != null))
            {
                if ((atom.Links[0].Uri.IsAbsoluteUri))
                {
                    link = atom.Links[0].Uri;
                }

                title = atom.Links[0].Title;
                if (String.IsNullOrEmpty(title))
                {
                    title = atom.Title.Content;
                }
            }

            return new PodcastThumbnail(imageUri, title, link);
        }
	}
}
