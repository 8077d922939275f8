/*
 * Holds one node of the UPnP tree: either a container built from a title, class and id, or an item
 * built from a media object. Whether a node is a container depends only on whether it holds a
 * media object. Genres and artists gathered for a node are kept as sets without blanks or
 * duplicates.
 */
using System.Collections.Generic;
using Solbenex.Components.Common;
using Solbenex.Repository;
using Wintellect.PowerCollections;

namespace LanviRo.Model.Implementation.PersistentMediaLibrary
{
    /// <summary>
    /// The value of one node of the UPnP tree: a container with its title, class and id, or a
    /// media item, whose title and id are the media's.
    /// </summary>
    public class UPnPTreeValue : IUPnPTreeValue
    {
        /// <summary>
        /// The comparer ignores case under the current culture, so "Rock" and "rock" count as one
        /// genre.
        /// </summary>
        private readonly Set<string> artists = new Set<string>(System.StringComparer.CurrentCultureIgnoreCase);
        private readonly Set<string> genres = new Set<string>(System.StringComparer.CurrentCultureIgnoreCase);

        public UPnPTreeValue(string title, string upnpClass, string id)
        {
            Title = title;
            UPnPClass = upnpClass;
            Id = id;
        }

        /// <summary>
        /// The UPnP class comes from the media type, and Media is set, which makes the node an item
        /// rather than a container.
        /// </summary>
        public UPnPTreeValue(IMedia media)
            : this(media.Title, ItemClass(media.Type), media.Id)
        {
            Media = media;
        }

        public string Id { get; private set; }

        public string Title { get; private set; }

        public string AlbumArtist { get; set; }

        public ICollection<string> Artists
        {
            get { return artists; }
        }

        public ICollection<string> Genres
        {
            get { return genres; }
        }

        public string UPnPClass { get; private set; }

        public IMedia Media { get; private set; }

        /// <summary>
        /// True exactly for nodes built with the title, class and id constructor, since only the
        /// media constructor sets Media.
        /// </summary>
        public bool IsContainer()
        {
            return Media == null;
        }

        /// <summary>
        /// Empty names are not kept.
        /// </summary>
        public void AddGenre(string genre)
        {
            if (!string.IsNullOrEmpty(genre) && !genres.Contains(genre))
                genres.Add(genre);
        }

        public void AddArtist(string artist)
        {
            // Same rule as AddGenre: null or empty names are dropped, and names that differ only
            // in case are kept once.
            if (!string.IsNullOrEmpty(artist) && !artists.Contains(artist))
                artists.Add(artist);
        }

        public override string ToString()
        {
            // The node shows as its title, for example in a tree view.
            return Title;
        }

        private static string ItemClass(MediaType mediaType)
        {
            // Media types other than audio, video and image fall back to the generic item class.
            switch (mediaType)
            {
                case MediaType.Audio:
                    return "object.item.audioItem.musicTrack";
                case MediaType.Video:
                    return "object.item.videoItem";
                case MediaType.Image:
                    return "object.item.imageItem.photo";
                default:
                    return "object.item";
            }
        }
    }
}
