/*
 * Holds a podcast on top of BasicPlaylist, with the collection type fixed to Podcast and feed
 * metadata such as Url, author and description kept as plain properties. Signature switches from
 * the name to the Url. Enumeration yields the Media list as podcast media. CompareTo orders
 * podcasts by id equality, then creation date, then name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Solbenex.Components;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;

namespace Solbenex.Repository
{
    /// <summary>
    /// Used to hold podcast information and to
    /// allow LINQ queries using helper extension
    /// </summary>
    public class BasicPodcast : BasicPlaylist, IPodcast
    {
        public BasicPodcast(string id, string name, IList<IMedia> media)
            : base(id, name, MediaCollectionType.Podcast, media)
        {
        }

        #region IPodcast Members

        /// <summary>
        /// Keys podcasts by feed Url, so Signature is null until Url has been set.
        /// </summary>
        public override string Signature
        {
            get { return Url; }
        }

        public string Description
        {
            get;
            set;
        }

        public DateTime LastUpdate
        {
            get;
            set;
        }

        public Image DownloadThumbnail()
        {
            throw new NotImplementedException();
        }

        public string Author
        {
            get;
            set;
        }

        public string Language
        {
            get;
            set;
        }

        public string Homepage
        {
            get;
            set;
        }

        public ISubscriptionPreference SubscriptionPreference
        {
            get { throw new NotImplementedException(); }
        }

        public void AcceptUpdate(IPodcastUpdater updater)
        {
            throw new NotImplementedException();
        }

        public void Update(bool saveMetadata, IList<PodcastEpisode> episodes2add, IList<PodcastEpisode> episodes2remove)
        {
            throw new NotImplementedException();
        }

        #endregion

        public string Url
        {
            get;
            set;
        }

        #region IEnumerable<IPodcastMedia> Members

        /// <summary>
        /// The non-generic enumerator routes to the generic one, so both walk the same snapshot.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Builds a new list on each call, so the enumeration is a snapshot of Media at call time.
        /// An item that is not IPodcastMedia is added as null because of the as cast.
        /// </summary>
        public IEnumerator<IPodcastMedia> GetEnumerator()
        {
            List<IPodcastMedia> podcastMedia = new List<IPodcastMedia>();
            foreach (IMedia media in Media)
            {
                podcastMedia.Add(media as IPodcastMedia);
            }
            return podcastMedia.GetEnumerator();
        }

        #endregion

        #region IComparable<IPodcast> Members
        /// <summary>
        /// Equal ids count as the same podcast whatever their dates. Otherwise the earlier
        /// CreatedDate sorts first, with Name breaking ties. Example: two podcasts created at the
        /// same moment, named B and A, compare by name, which puts A first.
        /// </summary>
        public int CompareTo(IPodcast obj)
        {
            if (this.Id == obj.Id)
            {
                return 0;
            }
            int cmp = this.CreatedDate.CompareTo(obj.CreatedDate);
            if (cmp == 0)
            {
                return this.Name.CompareTo(obj.Name);
            }
            return cmp;
        }

        #endregion
    }
}
