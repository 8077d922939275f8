namespace Solbenex.Common
{
	/// <summary>
	/// Marks the observable collections, whatever their item type.
	/// </summary>
	public interface IObservableCollection
	{
	}
}
