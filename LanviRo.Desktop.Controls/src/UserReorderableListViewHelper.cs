/*
 * Lets the user drag the selected rows of a UserReorderableListView to a new position. When
 * AllowRowReorder is set, DoDragDrop turns on the list's paint hook, attaches drag and paint
 * handlers, builds a bitmap of the selection and starts the drag through DragSourceHelper. It
 * detaches everything when that call returns. While over the list, HandleDrag and SetDropIndex
 * track the drop position and repaint a 2-pixel insertion line, and a 200 ms timer scrolls near
 * the edges. On drop, the ReorderList event reports the selected indices and drop index, and the
 * subscriber does the move.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Solbenex.Components.Common;

namespace LanviRo.Desktop.Controls
{
	public class UserReorderableListViewHelper : DisposableBase
	{
		/// <summary>
		/// Text placed on the drag data; a drag is shown as a move only if the incoming text equals
		/// it.
		/// </summary>
		private string key;

		private Bitmap dragImage;

		private bool allowRowReorder;

		/// <summary>
		/// Guards Register and Unregister so the handlers are attached at most once.
		/// </summary>
		private bool registered;

		private readonly UserReorderableListView listView;

		private Timer scrollTimer = new Timer();

		/// <summary>
		/// Accessors lock on the instance while changing the handler list.
		/// </summary>
		public event EventHandler<ReorderListEventArgs> ReorderList
		{
			add
			{
				lock (this)
				{
					reorderListHandler += value;
				}
			}
			remove
			{
				lock (this)
				{
					reorderListHandler -= value;
				}
			}
		}

		/// <summary>
		/// Starts with an empty handler, so OnDragDrop can raise it without a null check.
		/// </summary>
		private EventHandler<ReorderListEventArgs> reorderListHandler = delegate { };

		/// <summary>
		/// Slot between rows where a drop would land, from 0 to the item count; -1 when there is
		/// none.
		/// </summary>
		private int dropIndex = -1;

		private SolidBrush textColorBrush = new SolidBrush(SystemColors.HighlightText);

		private SolidBrush highlightColorBrush = new SolidBrush(SystemColors.Highlight);

		private SolidBrush windowColorBrush = new SolidBrush(SystemColors.Window);

		public UserReorderableListViewHelper(UserReorderableListView listView)
		{
			this.listView = listView;
			scrollTimer.Interval = 200;
			scrollTimer.Tick += new EventHandler(scrollTimer_Tick);
		}

		public bool AllowRowReorder
		{
			get
			{
				return allowRowReorder;
			}
			set
			{
				allowRowReorder = value;
			}
		}

		private void Register()
		{
			if (!registered)
			{
				listView.GiveFeedback += OnGiveFeedback;
				listView.DragEnter += OnDragEnter;
				listView.DragOver += OnDragOver;
				listView.DragLeave += OnDragLeave;
				listView.DragDrop += OnDragDrop;
				listView.PaintHookBegin += OnPaintBegin;
				listView.PaintHook += OnPaint;
				listView.PaintHookEnd += OnPaintEnd;
				registered = true;
			}
		}

		private void Unregister()
		{
			if (registered)
			{
				listView.GiveFeedback -= OnGiveFeedback;
				listView.DragEnter -= OnDragEnter;
				listView.DragOver -= OnDragOver;
				listView.DragLeave -= OnDragLeave;
				listView.DragDrop -= OnDragDrop;
				listView.PaintHookBegin -= OnPaintBegin;
				listView.PaintHook -= OnPaint;
				listView.PaintHookEnd -= OnPaintEnd;
				registered = false;
			}
		}

		public void DoDragDrop(string dragObject)
		{
			if (!AllowRowReorder)
			{
				return;
			}
			// The paint hook and handlers stay active only for this call; the finally block
			// removes them even if the drag throws.
			try
			{
				listView.HookPaint = true;
				Register();
				Point cursorOffset = BeginDrag();
				key = dragObject;
				DragSourceHelper.DoDragDrop(listView, dragImage, cursorOffset, DragDropEffects.Copy | DragDropEffects.Move, new KeyValuePair<string, object>(DataFormats.Text, key));
			}
			finally
			{
				listView.HookPaint = false;
				Unregister();
			}
		}

		private void OnDragDrop(object sender, DragEventArgs e)
		{
			DropTargetHelper.Drop(e.Data, new Point(e.X, e.Y), DragDropEffects.None);
			// The timer stops on every drop, whatever the outcome.
			scrollTimer.Enabled = false;
			if (!AllowRowReorder || listView.SelectedIndices.Count == 0)
			{
				return;
			}
			// The slot is recomputed from the drop point instead of reusing the last DragOver
			// value.
			int index = SetDropIndex(e);
			if (index >= 0)
			{
				reorderListHandler(this, new ReorderListEventArgs(listView.SelectedIndices, dropIndex));
				InvalidateInsertionLine(dropIndex);
				// Reset so OnPaint stops drawing the line.
				dropIndex = -1;
			}
		}

		private void OnDragLeave(object sender, EventArgs e)
		{
			DropTargetHelper.DragLeave(listView);
			InvalidateInsertionLine(dropIndex);
			dropIndex = -1;
			scrollTimer.Enabled = false;
		}

		private void OnDragOver(object sender, DragEventArgs e)
		{
			DropTargetHelper.DragOver(new Point(e.X, e.Y), DragDropEffects.None);
			HandleDrag(e);
		}

		private void OnDragEnter(object sender, DragEventArgs e)
		{
			DropTargetHelper.DragEnter(listView, e.Data, new Point(e.X, e.Y), DragDropEffects.None);
			HandleDrag(e);
			scrollTimer.Enabled = true;
		}

		/// <summary>
		/// Places the cursor within the drag image: X is taken from the label of the item under the
		/// cursor, and Y from the first selected item, since the image starts at that item's top;
		/// stays (0,0) with no item under the cursor.
		/// </summary>
		private Point BeginDrag()
		{
			CreateDragImage();
			Point mousePos = listView.PointToClient(Control.MousePosition);
			ListViewItem selectedItem = MyGetItemAt(mousePos);
			Point cursorOffset = default(Point);
			if (selectedItem != null)
			{
				Rectangle firstSelectedRect = listView.GetItemRect(listView.SelectedIndices[0], ItemBoundsPortion.Label);
				Rectangle itemRect = listView.GetItemRect(selectedItem.Index, ItemBoundsPortion.Label);
				cursorOffset.X = mousePos.X - itemRect.Left - 6;
				cursorOffset.Y = mousePos.Y - firstSelectedRect.Top - 4;
			}
			return cursorOffset;
		}

		/// <summary>
		/// Replaces any earlier image, caps the width at 256 pixels and draws each selected row at
		/// its offset from the first selected row.
		/// </summary>
		private void CreateDragImage()
		{
			if (dragImage != null)
			{
				dragImage.Dispose();
				dragImage = null;
			}
			Size size = GetSelectionSize();
			size.Width = Math.Min(size.Width, 256);
			dragImage = new Bitmap(size.Width, size.Height);
			int topOfFirstSelection = listView.Items[listView.SelectedIndices[0]].Bounds.Y;
			using (Graphics g = Graphics.FromImage(dragImage))
			{
				g.FillRectangle(windowColorBrush, 0, 0, size.Width, size.Height);
				foreach (int index in listView.SelectedIndices)
				{
					string text = TextForItem(listView.Items[index]);
					Rectangle bounds = listView.Items[index].Bounds;
					bounds.Y -= topOfFirstSelection;
					g.FillRectangle(highlightColorBrush, 0, bounds.Y, bounds.Width, bounds.Height);
					g.DrawString(text, listView.Items[index].Font, textColorBrush, bounds.Left, bounds.Top);
				}
			}
		}

		/// <summary>
		/// Returns the first text that is neither empty nor a single space, checking the item and
		/// then its subitems; an empty string if none qualifies.
		/// </summary>
		private static string TextForItem(ListViewItem listViewItem)
		{
			if (!string.IsNullOrEmpty(listViewItem.Text) && !listViewItem.Text.Equals(" "))
			{
				return listViewItem.Text;
			}
			foreach (ListViewItem.ListViewSubItem subItem in listViewItem.SubItems)
			{
				if (!string.IsNullOrEmpty(subItem.Text) && !subItem.Text.Equals(" "))
				{
					return subItem.Text;
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Width reaches the right edge of the union of labels so rows keep their list X positions;
		/// height spans the selected labels.
		/// </summary>
		private Size GetSelectionSize()
		{
			using (Graphics g = listView.CreateGraphics())
			{
				Rectangle union = GetLabelBounds(listView.SelectedIndices[0], g);
				for (int i = 0; i < listView.SelectedIndices.Count; i++)
				{
					Rectangle labelBounds = GetLabelBounds(listView.SelectedIndices[i], g);
					union = Rectangle.Union(union, labelBounds);
				}
				return new Size(union.Right, union.Height);
			}
		}

		private Rectangle GetLabelBounds(int itemIndex, Graphics graphics)
		{
			Rectangle itemRectangle;
			itemRectangle = listView.GetItemRect(itemIndex, ItemBoundsPortion.Label);
			string itemText = TextForItem(listView.Items[itemIndex]);
			SizeF textSize = graphics.MeasureString(itemText, listView.Font);
			itemRectangle.Width = itemRectangle.Left + (int)textSize.Width;
			return itemRectangle;
		}

		private static void OnPaintBegin(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// The paint hook draws the line only while a drop slot is set.
		/// </summary>
		private void OnPaint(object sender, EventArgs e)
		{
			if (dropIndex >= 0)
			{
				DrawInsertionLine(dropIndex);
			}
		}

		private static void OnPaintEnd(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Drawn as a 2-pixel strip along the top of the target row, the same height
		/// InvalidateInsertionLine clears.
		/// </summary>
		private void DrawInsertionLine(int itemIndex)
		{
			Rectangle r = GetRectForInsertionLine(itemIndex);
			using (Graphics g = listView.CreateGraphics())
			{
				using (SolidBrush brush = new SolidBrush(Color.FromArgb(56, 117, 215)))
				{
					g.FillRectangle(brush, r.Left, r.Top, r.Width, 2);
				}
			}
		}

		/// <summary>
		/// Clamps the index to the last item, and an empty list yields an empty rect; when
		/// dropIndex equals the item count, the last row's rect moves down one row so the line sits
		/// below it.
		/// </summary>
		private Rectangle GetRectForInsertionLine(int itemIndex)
		{
			itemIndex = Math.Min(itemIndex, listView.Items.Count - 1);
			if (itemIndex < 0)
			{
				return default(Rectangle);
			}
			Rectangle r = listView.Items[itemIndex].GetBounds(ItemBoundsPortion.Entire);
			if (dropIndex == listView.Items.Count)
			{
				r.Y += r.Height;
			}
			return r;
		}

		private void InvalidateInsertionLine(int itemIndex)
		{
			if (itemIndex >= 0)
			{
				Rectangle rectForInsertionLine = GetRectForInsertionLine(itemIndex);
				Rectangle r = Rectangle.FromLTRB(rectForInsertionLine.Left, rectForInsertionLine.Top, rectForInsertionLine.Right, rectForInsertionLine.Top + 2);
				listView.Invalidate(r);
			}
		}

		/// <summary>
		/// The effect stays None unless reordering is allowed, text data is present, the slot
		/// differs from the selection's own and the text matches key; e.g. with the first selected
		/// item at 3, slots 3 and 4 give None.
		/// </summary>
		private void HandleDrag(DragEventArgs e)
		{
			e.Effect = DragDropEffects.None;
			if (listView.SelectedIndices.Count <= 0)
			{
				return;
			}
			if (!AllowRowReorder || !e.Data.GetDataPresent(DataFormats.Text))
			{
				return;
			}
			int firstIndex = SetDropIndex(e);
			if (firstIndex >= 0)
			{
				int firstSelectedIndex = listView.SelectedIndices[0];
				if (firstSelectedIndex != dropIndex && firstSelectedIndex + 1 != dropIndex)
				{
					string newKey = (string)e.Data.GetData(key.GetType());
					e.Effect = ((newKey == key) ? DragDropEffects.Move : DragDropEffects.None);
				}
			}
		}

		/// <summary>
		/// Uses the row under the cursor, plus one in its lower half: row 2 with top 40, height 20
		/// and cursor Y 52 gives 3. On a change, the old and new line areas are invalidated and
		/// Update repaints them at once.
		/// </summary>
		private int SetDropIndex(DragEventArgs e)
		{
			int newDropIndex;
			Point clientPoint = listView.PointToClient(new Point(e.X, e.Y));
			ListViewItem itemUnderPoint = MyGetItemAt(clientPoint);
			if (itemUnderPoint == null)
			{
				newDropIndex = -1;
			}
			else
			{
				newDropIndex = itemUnderPoint.Index;
				if (clientPoint.Y > itemUnderPoint.Bounds.Top + itemUnderPoint.Bounds.Height / 2)
				{
					newDropIndex++;
				}
			}
			if (dropIndex != newDropIndex)
			{
				InvalidateInsertionLine(dropIndex);
				dropIndex = newDropIndex;
				InvalidateInsertionLine(dropIndex);
				listView.Update();
			}
			return dropIndex;
		}

		/// <summary>
		/// Matches on vertical position only, scanning from the top visible item; a point below the
		/// last item returns that item.
		/// </summary>
		private ListViewItem MyGetItemAt(Point point)
		{
			int top = listView.TopItem.Index;
			for (int i = top; i < listView.Items.Count; i++)
			{
				Rectangle rowBounds = listView.Items[i].Bounds;
				rowBounds.X = 0;
				rowBounds.Width = listView.Width;
				if (point.Y > rowBounds.Top && point.Y <= rowBounds.Bottom)
				{
					return listView.Items[i];
				}
			}
			ListViewItem item = listView.Items[listView.Items.Count - 1];
			if (point.Y > item.Bounds.Bottom)
			{
				return item;
			}
			return null;
		}

		/// <summary>
		/// With reordering on, the default drag cursors are turned off and the list shows the
		/// normal cursor.
		/// </summary>
		private void OnGiveFeedback(object sender, GiveFeedbackEventArgs e)
		{
			if (AllowRowReorder)
			{
				e.UseDefaultCursors = false;
				listView.Cursor = Cursors.Default;
			}
			else
			{
				e.UseDefaultCursors = true;
			}
		}

		/// <summary>
		/// Each tick scrolls one row: up when the cursor is within one row height of the top
		/// visible row, down when it is within one row height of the bottom edge.
		/// </summary>
		private void scrollTimer_Tick(object sender, EventArgs e)
		{
			Point currentLocation = listView.PointToClient(Control.MousePosition);
			ListViewItem itemAt = MyGetItemAt(currentLocation);
			if (itemAt == null)
			{
				return;
			}
			int itemIndex = -1;
			if (currentLocation.Y - listView.TopItem.Bounds.Top < itemAt.Bounds.Height && itemAt.Index > 0)
			{
				itemIndex = itemAt.Index - 1;
			}
			else if (currentLocation.Y > listView.Size.Height - itemAt.Bounds.Height && itemAt.Index < listView.Items.Count - 1)
			{
				itemIndex = itemAt.Index + 1;
			}
			if (itemIndex >= 0)
			{
				listView.Items[itemIndex].EnsureVisible();
				listView.Refresh();
			}
		}

		/// <summary>
		/// Fields are nulled after disposal, so a second call does nothing.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (scrollTimer != null)
			{
				scrollTimer.Dispose();
				scrollTimer = null;
			}
			if (dragImage != null)
			{
				dragImage.Dispose();
				dragImage = null;
			}
			if (textColorBrush != null)
			{
				textColorBrush.Dispose();
				textColorBrush = null;
			}
			if (highlightColorBrush != null)
			{
				highlightColorBrush.Dispose();
				highlightColorBrush = null;
			}
			if (windowColorBrush != null)
			{
				windowColorBrush.Dispose();
				windowColorBrush = null;
			}
		}
	}
}
