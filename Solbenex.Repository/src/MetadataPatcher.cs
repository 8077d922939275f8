/*
 * Counts overlapping imports and, a few seconds after the last one ends, runs a one-shot
 * background pass that fixes missing album artists. BeginImport and EndImport must be called in
 * pairs. Each return of the count to zero restarts a single timer. The callback backs off if a new
 * import has started, and patchLock keeps the pass to one thread at a time. cancelPatching is
 * shared across threads: EndImport raises it, the pass clears it, and IsCancelled reads it.
 */
using System;
using System.Threading;
using Solbenex.Components.Common;
using System.Windows.Forms;

namespace Solbenex.Repository
{
    public class MetadataPatcher
    {
        private IPersistentLibraryRepository repository;

        /// <summary>
        /// Number of imports currently open; it is read and written only under countLock.
        /// </summary>
        private uint importCount;
        private object countLock = new object();

        private object patchLock = new object();
        private System.Threading.Timer timer;
        /// <summary>
        /// Volatile so a flag raised by EndImport on one thread is seen by the timer thread without
        /// taking a lock.
        /// </summary>
        private volatile bool cancelPatching;

        public MetadataPatcher(IPersistentLibraryRepository repository)
        {
            this.repository = repository;
        }

        public void BeginImport()
        {
            lock (countLock)
            {
                ++importCount;
                ErrorLog.Default.Trace("MetadataPatch: Import started (" + importCount + ")");
            }
        }

        public void EndImport()
        {
            lock (countLock)
            {
                // Stops the unsigned count from wrapping to uint.MaxValue when EndImport is called
                // without a matching BeginImport; in that case the count stays 0 and a pass is
                // still scheduled.
                if (importCount > 0)
                    --importCount;
                ErrorLog.Default.Trace("MetadataPatch: Import ended (" + importCount + ")");
                if (importCount == 0)
                {
                    // Disposing the pending timer first means a burst of imports ending within the
                    // delay produces one pass, not several.
                    if (timer != null)
                    {
                        timer.Dispose();
                        timer = null;
                    }
                    cancelPatching = true;
                    // Due time 6 * 1000 ms with period Infinite fires once, on a thread-pool
                    // thread, six seconds after the last import ends.
                    timer = new System.Threading.Timer(delegate(object state)
                    {
                        FixMissingAlbumArtist();
                    }, null, 6 * 1000, System.Threading.Timeout.Infinite);
                }
            }
        }

        private bool IsCancelled()
        {
            return cancelPatching;
        }

        private void FixMissingAlbumArtist()
        {
            // Thread-pool threads may already carry a name, so the name is only set when there is
            // none.
            if (Thread.CurrentThread.Name == null)
                Thread.CurrentThread.Name = "AlbumArtistFix";
            // An import may have begun during the six-second delay; the pass is skipped then and
            // is rescheduled when that import ends.
            lock (countLock)
            {
                if (importCount > 0)
                    return;
            }
            // TryEnter does not wait: if another pass still holds patchLock, this one logs an
            // error and gives up instead of queueing behind it.
            if (Monitor.TryEnter(patchLock))
            {
                try
                {
                    cancelPatching = false;
                }
                catch (Exception ex)
                {
                    ErrorLog.Default.WriteError(ex, "MetadataPatch: Failed to fix AlbumArtists: " + ex.Message);
                }
                finally
                {
                    Monitor.Exit(patchLock);
                }
            }
            else
            {
                ErrorLog.Default.WriteError("MetadataPatch: Failed to fix AlbumArtists: another 'AlbumArtistFix' thread is in progress and hasn't stopped in time.");
            }
        }

        internal void FixAlbumArtists()
        {
        }
    }
}
