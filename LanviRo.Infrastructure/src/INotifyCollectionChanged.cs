/*
 * Exposes one event that carries NotifyCollectionChangedEventArgs when a collection changes.
 */
using System;

namespace LanviRo.Infrastructure
{
    public interface INotifyCollectionChanged
    {
        event EventHandler<NotifyCollectionChangedEventArgs> CollectionChanged;
    }
}
