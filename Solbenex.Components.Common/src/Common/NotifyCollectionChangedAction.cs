/*
 * Names the kinds of change a collection can report; each change event built by the event
 * arguments and observable collection in this namespace carries one of these values.
 */
namespace Solbenex.Common
{
	public enum NotifyCollectionChangedAction
	{
		/// <summary>
		/// One or more items were added to the collection.
		/// </summary>
		Add,
		
		/// <summary>
		/// One or more items were removed from the collection.
		/// </summary>
		Remove,
		
		/// <summary>
		/// One or more items were modified in the collection.
		/// </summary>
		Replace,
		
		/// <summary>
		/// One or more items were moved within the collection.
		/// </summary>
		Move,
		
		/// <summary>
		/// The content of the collection changed.
		/// </summary>
		Reset,
	}

}
