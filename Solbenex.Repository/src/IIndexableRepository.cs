using System;
using System.Collections.Generic;

using Solbenex.Components.Common;

namespace Solbenex.Repository
{
    /// <summary>
    /// Repository whose media is discovered by a background indexing scan.
    /// </summary>
    public interface IIndexableRepository
    {
		// This will only supply media that has been indexed.  Additionally, it will only
        // contain tags that includes a value for media info plugin whitelist
        IList<IMedia> GetIndexedMedia();

		// This will only supply media that has been indexed
		IMedia GetIndexedMedia(string mediaId);
		/// <summary>
		/// Media of one type, not limited to indexed media.
		/// </summary>
		IList<IMedia> GetMedia(MediaType mediaType);

		//Once started, you can only stop or possibly pause/resume.  These are non-blocking calls.
		void StartIndexing();
		void StopIndexing();
		void PauseIndexing();
		void ResumeIndexing();

		bool IsIndexing { get; }
		void ClearIndex();
        void Flush();

        // Join is a blocking call until either everything that was started in a media scan (if paused, it will
        // pause for a minimum of one cycle) or when the timeout occurs.  If wait is infinite and there is nothing
        // to do, it will block indefinitely.  This does not interfere with other threads indexing the media
        // directory.  Therefore, it only guarantees a flush to the point where media scan began.
        bool Join(int millisecondsTimeout);

        // NOTE: media reflection can start while another is in progress
        // AN INSIDER'S GUIDE TO EVENTS
        //      add / remove observers in your application startup/shutdown code
        //      event method names are singular, with a one to one correspondence
        //      with the event delegate names
        //      event dispatchers may decide to fire events synchronously (SyncState.Block)
        //      or asynchronously (SyncState.DontBlock)
        event EventHandler Started;
        event EventHandler Periodic;
        event EventHandler Completed;
    }
}
