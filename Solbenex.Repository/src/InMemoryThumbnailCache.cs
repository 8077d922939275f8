/*
 * Keeps up to Capacity thumbnails in memory, keyed by string, and evicts the least recently used
 * one when an add pushes the count past Capacity. The dictionary holds the thumbnails, and the
 * linked list orders their keys from most to least recently touched. Get and Add move a key to the
 * front, so the last node is always the one evicted. Thumbnails are cloned on the way in and on
 * the way out, and every method holds the same lock, so the two collections stay in step.
 */
using System;
using System.Collections.Generic;
using Solbenex.Components.Common;
using Size = System.Drawing.Size;

namespace Solbenex.Repository
{
    class InMemoryThumbnailCache : IThumbnailCache
    {
        public int Capacity { get; private set; }
        private IDictionary<string, Thumbnail> cache = new Dictionary<string, Thumbnail>();
        /// <summary>
        /// Holds the same keys as cache, most recent first; Add, eviction and Invalidate each
        /// update both collections together.
        /// </summary>
        private LinkedList<string> cachePriority = new LinkedList<string>();
        private readonly Object me = new Object();

        internal InMemoryThumbnailCache(int capacity)
        {
            Capacity = capacity;
        }

        public Thumbnail Get(String key)
        {
            if (String.IsNullOrEmpty(key))
            {
                throw new ArgumentException("key was null or empty");
            }

            lock (me)
            {
                // An absent key throws KeyNotFoundException from the dictionary; TryGet is the
                // path that does not throw. The caller gets a clone, so disposing it leaves the
                // cached copy intact.
                var thumbnail = (Thumbnail)cache[key].Clone();

                // track the thing being accessed
                cachePriority.Remove(key);
                cachePriority.AddFirst(key);

                return thumbnail;
            }
        }

        public Thumbnail TryGet(String key)
        {
            if (String.IsNullOrEmpty(key))
            {
                throw new ArgumentException("key was null or empty");
            }
            lock (me)
            {
                if (Contains(key))
                {
                    // Monitor locks are re-entrant, so calling Contains and Get while already
                    // holding the lock works and keeps the check and the read atomic.
                    return Get(key);
                }

                return null;
            }
        }

        public void Add(String key, Thumbnail thumbnail)
        {
            if (String.IsNullOrEmpty(key))
            {
                throw new ArgumentException("key was null or empty");
            }
            if (thumbnail == null)
            {
                throw new ArgumentException("thumbnail is null");
            }

            lock (me)
            {
                // A clone is stored, so the caller keeps ownership of the thumbnail it passed in.
                var cloneThumb = (Thumbnail)thumbnail.Clone();
                // dispose of an old thumbnail when replacing it
                if (cache.ContainsKey(key))
                    cache[key].Dispose();

                cache[key] = cloneThumb;

                // Remove returns true when the key was already listed, which means this was a
                // replacement and the count did not grow.
                var exists = cachePriority.Remove(key);
                cachePriority.AddFirst(key);

                // if we actually added something, we need to check to see if we need to delete something from the cache
                if (!exists && cachePriority.Count > Capacity)
                {
                    // Example with Capacity 2 holding [b, a]: adding c gives [c, b, a], the count
                    // 3 is above 2, so a is disposed and dropped. With Capacity 0, the key just
                    // added is the one evicted.
                    var leastUsedKey = cachePriority.Last.Value;
                    cachePriority.RemoveLast();

                    // dispose of the cache item being removed
                    cache[leastUsedKey].Dispose();

                    cache.Remove(leastUsedKey);
                }
            }
        }

        public bool Contains(String key)
        {
            if (String.IsNullOrEmpty(key))
            {
                throw new ArgumentException("key was null or empty");
            }

            lock (me)
            {
                return cache.ContainsKey(key);
            }
        }

        /// <summary>
        /// Removes a cached Thumbnail, if it exists
        /// </summary>
        public void Invalidate(string key)
        {
            // A null or empty key makes Contains throw ArgumentException; an unknown key is
            // ignored.
            lock (me)
            {
                if (Contains(key))
                {
                    cache[key].Dispose(); 
                    cache.Remove(key);
                    cachePriority.Remove(key);
                }
            }
        }
    }
}
