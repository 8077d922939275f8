using System.Collections.Generic;
using System.Collections.ObjectModel;
using Solbenex.Components.Common;

namespace Solbenex.SyncEngine
{
    /// <summary>
    /// In addition to implementing the generic <see cref="ObservableCollection{T}"/> this class
    /// countains typed counters to count item insert and deletes per <see cref="MediaType"/>.
    /// </summary>
    /// <typeparam name="T">Type of the collection elements</typeparam>
    public class MediaCountingList<T> : ObservableCollection<T>
    {
        public MediaCountingList()
        {
            // Every MediaType key is seeded with zero, so the indexer in Add and Remove never
            // throws for these five types.
            Counter = new Dictionary<MediaType, int>(4);
            Counter[MediaType.Audio] = 0;
            Counter[MediaType.Podcast] = 0;
            Counter[MediaType.Video] = 0;
            Counter[MediaType.Image] = 0;
            Counter[MediaType.None] = 0;
        }

        /// <summary>
        /// The counter dictionary
        /// </summary>
        public IDictionary<MediaType, int> Counter { get; private set; }

        /// <summary>
        /// Adds an media element to the set and counts it for its type.
        /// </summary>
        /// <param name="item">The media asset (e.g. a song or video)</param>
        /// <param name="type">The associated media type</param>
        public void Add(T item, MediaType type)
        {
            // Only this overload counts. The inherited Add(T) and Remove(T) change the list
            // without touching Counter.
            Counter[type] = Counter[type] + 1;
            base.Add(item);
        }

        /// <summary>
        /// Removes an media element to the set and counts it for its type.
        /// </summary>
        /// <param name="item">The media asset (e.g. a song or video)</param>
        /// <param name="type">The associated media type</param>
        public void Remove(T item, MediaType type)
        {
            // The counter goes down even if the item was not in the list, so counts can drift or
            // go negative.
            Counter[type] = Counter[type] - 1;
            base.Remove(item);
        }
    }
}
