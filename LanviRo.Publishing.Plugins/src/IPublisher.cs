using System;
using System.Collections.ObjectModel;

namespace LanviRo.Publishing.Plugins
{
    /// <summary>
    /// Uploads media to a publishing service, reporting each item's state, its progress and the
    /// end of the run.
    /// </summary>
    public interface IPublisher
    {
        event EventHandler<PublishingProgressEventArgs> Progress;
        event EventHandler<PublishingStatusEventArgs> Status;
        event EventHandler<PublishingItemStatusEventArgs> ItemStatus;

        /// <summary>
        /// The page that shows the published media.
        /// </summary>
        Uri ViewPage { get; }

        void Publish(IAuthenticator authenticator, Collection<PublishableMedia> publishableMedia);

        void Cancel();
    }
}
