/*
 * Turns an RSS feed held in a stream into podcast data. The stream is rewound and parsed as UTF-8,
 * and channel fields are copied onto a new podcast. An item becomes an episode only if its largest
 * enclosure with an absolute URL is neither a picture nor of type Other. Parse errors are logged
 * and return null, and a channel with no title or no item list also returns null. The thumbnail
 * prefers iTunes artwork over the standard channel image.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using Argotic.Syndication;
using Argotic.Common;
using Solbenex.PersistentMediaLibrary;
using Solbenex.Components.Common;
using Argotic.Extensions.Core;

namespace LanviRo.PodcastClient.Parser
{
	internal class RSSPodcastFactory : IPodcastFactory
	{
        public IPodcastData CreatePodcast(Stream podcastStream, Uri podcastUrl)
        { 
            RssFeed rss = new RssFeed();

            try
            {
                SyndicationResourceLoadSettings loadSettings = new SyndicationResourceLoadSettings();
                loadSettings.CharacterEncoding = Encoding.UTF8;

                // The stream arrives positioned at its end after being written, so it must be
                // rewound before loading.
                podcastStream.Seek(0, SeekOrigin.Begin);
                rss.Load(podcastStream, loadSettings);
            }
            catch (Exception ex)
            {
                ErrorLog.Default.WriteError(ex, "Error while attempting to parse podcast from " + podcastUrl.AbsoluteUri);
                return null;
            }

            // A missing channel, a missing item list or an empty title yields null rather than an
            // empty podcast.
            if (rss.Channel == null || rss.Channel.Items == null || String.IsNullOrEmpty(rss.Channel.Title))
            {
                return null;
            }

			Podcast podcast = new Podcast();

            podcast.Url = podcastUrl.AbsoluteUri;
            podcast.Name = rss.Channel.Title;

            podcast.Description = rss.Channel.Description;

            podcast.Lang = rss.Channel.Language != null ? rss.Channel.Language.Name : null;
            podcast.Homepage = rss.Channel.Link != null && rss.Channel.Link.IsAbsoluteUri ? rss.Channel.Link.AbsoluteUri : null;
            podcast.Image = CreatePodcastThumbnail(rss);
            podcast.ImportId = Guid.NewGuid().ToString();
            // The channel's managing editor serves as the podcast author.
            podcast.Author = rss.Channel.ManagingEditor;
            
            DateTime now = ParserUtilities.Now();
            DateTime lastUpdate = rss.Channel.PublicationDate;
            // A missing or sentinel publication date falls back to the current second.
            podcast.LastUpdate = ParserUtilities.IsValidDate(lastUpdate) ? lastUpdate : now;

            foreach (RssItem rssItem in rss.Channel.Items)
            {
                // Items without enclosures are skipped before any episode is built.
                if ((rssItem.Enclosures == null) || (rssItem.Enclosures.Count == 0))
                {
                    continue;
                }

                PodcastEpisode episode = new PodcastEpisode();

                episode.Title = HtmlHelper.StripTags(rssItem.Title, true, true);
                episode.Synopsis = HtmlHelper.StripTags(rssItem.Description, true, true);
                // Unlike the channel date, item dates are copied as parsed, with no fallback to
                // now.
                episode.PublicationDate = rssItem.PublicationDate;
                episode.Author = rssItem.Author;
                episode.Duration = 0;
                episode.ModificationDate = now;
                episode.Deleted = false;
                episode.AddedDate = now;
                episode.AllowAutoDelete = true;
                episode.ThumbnailFailed = false;

                RssEnclosure selected = null;
                // Chooses the enclosure with the largest declared length among those with absolute
                // URLs. Ties keep the earlier one, so lengths 1000, 5000, 5000 select the second.
                foreach (RssEnclosure enclosure in rssItem.Enclosures)
                {
                    if ((enclosure.Url == null) || (! enclosure.Url.IsAbsoluteUri))
                    {
                        continue;
                    }

                    if (selected == null)
                    {
                        selected = enclosure;
                    }
                    else if (selected.Length < enclosure.Length)
                    {
                        selected = enclosure;
                    }
                }

                if (selected != null)
                {
	                MediaType mediaType = MetadataUtil.MediaTypeFromFile(selected.Url.AbsolutePath);
	                // The type check applies only to the selected enclosure. If the largest
	                // enclosure is a picture, the item is dropped even when a smaller audio
	                // enclosure exists.
	                if (mediaType != MediaType.Picture && mediaType != MediaType.Other)
	                {
	                    episode.SourceUri = selected.Url.AbsoluteUri;
	                    episode.ContentType = selected.ContentType;
	                    episode.Size = selected.Length;
						episode.Uri = PLImporterUtil.MakeFakeMediaDataUri().ToString();
	                    episode.Type = mediaType;  

	                    podcast.Add(episode);
	                }
	            }
			}

			return podcast;
        }

        /// <summary>
        /// Matches extensions whose XML prefix is "itunes" in any letter case.
        /// </summary>
        private static bool IsITunesExtension(Argotic.Extensions.ISyndicationExtension ext)
        {
            if (! ext.XmlPrefix.ToLowerInvariant().Equals("itunes"))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The image URI comes from the iTunes extension first, then from the channel image. The
        /// caption is the channel image title, else its description, else the channel title. The
        /// link is the channel image link, else the channel link, each only when absolute.
        /// </summary>
        private static PodcastThumbnail CreatePodcastThumbnail(RssFeed rss)
        {
            Uri imageUri = null;

			// Extract from the iTunes data if it's there
            if (rss.Channel.HasExtensions)
            {
				Argotic.Extensions.ISyndicationExtension ext = rss.Channel.FindExtension(new Predicate<Argotic.Extensions.ISyndicationExtension>(IsITunesExtension));
                if (ext != null)
                {        
                    ITunesSyndicationExtension itunes = ext as ITunesSyndicationExtension;
                    if (itunes != null && itunes.Context.Image != null && itunes.Context.Image.IsAbsoluteUri)
                    {
                        imageUri = itunes.Context.Image;
                    }
                }
            }

            // If we didn't find it, then look in the standard rss stuff
            if (imageUri == null)
            {
				if (rss.Channel.Image != null && rss.Channel.Image.Url.IsAbsoluteUri)
				{
                    imageUri = rss.Channel.Image.Url;
                }
            }

            string title = rss.Channel.Title;
            Uri link = (rss.Channel.Link != null) && (rss.Channel.Link.IsAbsoluteUri) ? rss.Channel.Link : null;
            
            if (rss.Channel.Image != null)
            {
				if (! String.IsNullOrEmpty(rss.Channel.Image.Title))
					title = rss.Channel.Image.Title;
				else if (! String.IsNullOrEmpty(rss.Channel.Image.Description))
					title = rss.Channel.Image.Description;

				if (rss.Channel.Image.Link != null && rss.Channel.Image.Link.IsAbsoluteUri)
					link = rss.Channel.Image.Link;
			}

            return new PodcastThumbnail(imageUri, title, link);
        }
	}
}
