/*
 * Treats a podcast as a playlist whose entries are episodes. It adds feed fields, subscription
 * preferences and an updater hook, and exposes the inherited MediaDataList as an
 * ICollection<PodcastEpisode>. Every collection member forwards to that list, so the list must
 * hold only PodcastEpisode objects for enumeration and CopyTo to work. Name and Description pass
 * through HtmlHelper.StripTags whenever they are set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Solbenex.Components.Common;

namespace Solbenex.PersistentMediaLibrary
{
    /// <summary>
    /// Data access object. Represents a podcast.
    /// </summary>
    public class Podcast : PlaylistData, IPodcastData, ICollection<PodcastEpisode>
    {
        private string name;
        private string description;
        private SubscriptionPreference subscriptionPreference;

        #region Public Interface
        /// <summary>
        /// Overrides the base auto-property and keeps its own field, so the base class's stored
        /// Name goes unused for podcasts.
        /// </summary>
        public override string Name
        {
            get { return name; }
            set { name = HtmlHelper.StripTags(value, true, true); }
        }

        public virtual string Description
        {
            get { return description; }
            set { description = HtmlHelper.StripTags(value, true, true); }
        }

        public virtual string Homepage
        {
            get;
            set;
        }

        public virtual string Author
        {
            get;
            set;
        }

        public virtual string Lang
        {
            get;
            set;
        }

        public virtual string Url
        {
            get;
            set;
        }

        public virtual PodcastThumbnail Image
        {
            get;
            set;
        }

        public virtual DateTime LastUpdate
        {
            get;
            set;
        }
        #endregion

        #region Public Interface
        public virtual SubscriptionPreference SubscriptionPreference
        {
            get
            {
                return subscriptionPreference;
            }
            set
            {
                // Assigning null installs a new default preference. The field itself starts null,
                // so the getter returns null until something is assigned.
                subscriptionPreference = value ?? new SubscriptionPreference();
            }
        }

        /// <summary>
        /// Hands this podcast to the updater, which decides how to change it.
        /// </summary>
        public virtual void AcceptUpdate(IPodcastUpdater updater)
        {
            updater.Update(this);
        }
        #endregion

        #region ICollection<PodcastEpisode> Members

        /// <summary>
        /// Casts each stored entry; a plain MediaData in the list throws InvalidCastException
        /// partway through the enumeration.
        /// </summary>
        public virtual IEnumerator<PodcastEpisode> GetEnumerator()
        {
            foreach (MediaData data in MediaDataList)
                yield return (PodcastEpisode)data;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        bool ICollection<PodcastEpisode>.Contains(PodcastEpisode item)
        {
            return MediaDataList.Contains(item);
        }

        /// <summary>
        /// The PodcastEpisode array is passed where the list expects MediaData[] through array
        /// covariance, so storing a non-episode entry fails with ArrayTypeMismatchException.
        /// </summary>
        public virtual void CopyTo(PodcastEpisode[] array, int arrayIndex)
        {
            MediaDataList.CopyTo(array, arrayIndex);
        }

        public virtual int Count
        {
            get { return MediaDataList.Count; }
        }

        public virtual bool IsReadOnly
        {
            get { return MediaDataList.IsReadOnly; }
        }

        bool ICollection<PodcastEpisode>.Remove(PodcastEpisode item)
        {
            return MediaDataList.Remove(item);
        }

        public virtual void Clear()
        {
            MediaDataList.Clear();
        }

        public virtual void Add(PodcastEpisode item)
        {
            MediaDataList.Add(item);
        }
        #endregion
    }
}
