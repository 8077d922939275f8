using System;
using System.Windows.Forms;
using LanviRo.Desktop.Interfaces;

namespace LanviRo.Desktop.Views {
	/// <summary>
	/// Args supporting MediaBrowserItemDrag
	/// </summary>
	public class MediaBrowserItemDragEventArgs : EventArgs {
		/// <summary>
		/// The source of the drag
		/// </summary>
		public Control ListBox {
			get; private set;
		}

		public SearchCategory SearchCategory {
			get; private set;
		}

		public int Index {
			get; private set;
		}

		/// <summary>
		/// Built by the view when a drag starts from one of the category lists; Index is the
		/// position of the dragged entry in that list.
		/// </summary>
		public MediaBrowserItemDragEventArgs (SearchCategory searchCategory, Control listBox, int index)
		{
			ListBox = listBox;
			SearchCategory = searchCategory;
			Index = index;
		}
	}
}
