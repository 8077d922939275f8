namespace Solbenex.Common
{
	/// <summary>
	/// Handles the <see cref="INotifyCollectionChanged.CollectionChanged"/> event of this
	/// namespace's collections.
	/// </summary>
	public delegate void NotifyCollectionChangedEventHandler(object sender, NotifyCollectionChangedEventArgs e);

	/// <summary>
	/// A collection that tells when items are added, removed or moved, with this namespace's
	/// <see cref="NotifyCollectionChangedEventArgs"/>.
	/// </summary>
	public interface INotifyCollectionChanged
	{
		event NotifyCollectionChangedEventHandler CollectionChanged;
	}
}
