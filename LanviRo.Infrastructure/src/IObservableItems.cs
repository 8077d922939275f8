/*
 * Pairs a collection-change event with the standard PropertyChanged event, without inheriting
 * INotifyCollectionChanged.
 */
using System;
using System.ComponentModel;

namespace LanviRo.Infrastructure
{
    public interface IObservableItems
    {
        event EventHandler<NotifyCollectionChangedEventArgs> CollectionChanged;
        event PropertyChangedEventHandler PropertyChanged;
    }
}
