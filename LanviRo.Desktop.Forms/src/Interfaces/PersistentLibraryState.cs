/*
 * Plain settable holder for a top item, the selected items and a focus index.
 */
using System.Collections.Generic;
using Solbenex.Repository;

namespace LanviRo.Desktop.Interfaces
{
	public class PersistentLibraryState
	{
		public IMedia TopMedia
		{
			get; set;
		}
		public IList<IMedia> SelectedMedia
		{
			get; set;
		}
		public int FocusIndex
		{
			get; set;
		}
	}
}
