using System;
using Solbenex.Components.Common;
using Solbenex.PersistentMediaLibrary;

namespace Solbenex.Repository
{
    /// <summary>
    /// Base class for PodcastUpdater's.  Provides a <seealso cref="UpdateFailed"/> property
    /// that can be used to determine whether or not an error occured durring the last update
    /// operation.
    /// </summary>
    abstract class SubscriptionUpdaterBase : IPodcastUpdater
    {
        /// <summary>
        /// Implementations record failures in UpdateFailed instead of throwing, so the caller can
        /// keep processing other podcasts.
        /// </summary>
        public abstract void Update(IPodcast podcast);
        public virtual bool UpdateFailed { get; protected set; }
    }

    /// <summary>
    /// PodcastUpdater implementation that updates a single subscription
    /// when its <em>preferences</em> have changed.
    /// </summary>
    class SubscriptionPreferencesUpdater : SubscriptionUpdaterBase
    {
        private readonly IPLSessionFactory sessionFactory;

        /// <summary>
        /// Creates a new SubscriptionPreferencesUpdater instance.
        /// </summary>
        /// <param name="sessionFactory">The session factory of the library.</param>
        public SubscriptionPreferencesUpdater( IPLSessionFactory sessionFactory )
        {
            this.sessionFactory = sessionFactory;
        }

        /// <summary>
        /// Updates the given Podcast if its subscription preferences are dirty.
        /// </summary>
        public override void Update(IPodcast podcast)
        {
            // Clean preferences are skipped. A failure is logged and sets UpdateFailed, which is
            // never cleared here, so it stays set for later calls on the same instance.
            if (podcast.SubscriptionPreference.IsDirty)
            {
                try {
                    podcast.Update(true, null, null);
                }
                catch(Exception e) {
                    ErrorLog.Default.WriteError(e, "Failed to update subscription preferences for "+podcast.Name);
                    UpdateFailed = true;
                }
            }
        }
    }
}
