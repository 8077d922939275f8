/*
 * Event data pairing a SearchCategory with an integer Index, both set at construction and
 * read-only afterwards.
 */
using System;
using LanviRo.Desktop.Interfaces;

namespace LanviRo.Desktop.Classes
{
	public class SearchCategoryEventArgs : EventArgs
	{
		public SearchCategory SearchCategory { get; private set; }
		public int Index { get; private set; }

		public SearchCategoryEventArgs(SearchCategory searchCategory, int index)
		{
			SearchCategory = searchCategory;
			Index = index;
		}
	}
}
