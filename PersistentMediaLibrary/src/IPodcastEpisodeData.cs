/*
 * A media item that is a podcast episode. It adds a read-only title, synopsis, duration,
 * publication date, thumbnail URI, author and content type, plus a settable SourceUri.
 */
using System;
using Solbenex.Components.Common;

namespace Solbenex.PersistentMediaLibrary {
  public interface IPodcastEpisodeData : IMediaData {
    string Title { get; }
    string Synopsis { get; }
    int Duration { get; }
    DateTime PublicationDate { get; }
    string ThumbnailUri { get; }
    string Author { get; }
    string ContentType { get; }
    string SourceUri { get; set; }
  }
}
