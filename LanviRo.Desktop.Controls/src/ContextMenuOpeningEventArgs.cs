/*
 * Bundles a context menu, a media item, its index and a point into cancelable event data; the four
 * values are fixed by the constructor, while Cancel stays writable by handlers.
 */
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Solbenex.Repository;

namespace LanviRo.Desktop.Controls {
	public class ContextMenuOpeningEventArgs : CancelEventArgs {
		public ContextMenuStrip ContextMenu { get; private set; }
		public IMedia TargetMedia { get; private set; }
		public int TargetIndex { get; private set; }
		public Point Location { get; private set; }
		
		public ContextMenuOpeningEventArgs(ContextMenuStrip contextMenu, IMedia targetMedia, int targetIndex, Point location) {
			this.ContextMenu = contextMenu;
			this.TargetMedia = targetMedia;
			this.TargetIndex = targetIndex;
			this.Location = location;
		}
	}
}
