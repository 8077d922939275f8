/*
 * Draws and handles a play/pause button inside a DataGridView cell for audio rows. Paint draws the
 * button through AudioPlaybackUtil on the highlighted row and on the cell whose value equals
 * PlaybackRow, and otherwise may draw the value as a track number. A press is tracked with static
 * state shared by every cell. OnMouseDown captures the mouse, records the cell and attaches
 * grid-level MouseMove and MouseUp handlers. Those handlers toggle the pushed look as the pointer
 * leaves or re-enters the button, and detach themselves when the press ends. Painting and hit
 * testing both take the button geometry from GetButtonRect.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanviRo.Desktop.Controls
{
	public class AudioControlCell : DataGridViewCell
	{
		/// <summary>
		/// True while a captured press is over its button; static, so a single press state exists
		/// across all cells and grids.
		/// </summary>
		private static bool show;

		public static StreamingPlaybackStatus PlaybackStatus { get; set; }

		public static bool ShowTrackNumber { get; set; }

		/// <summary>
		/// Row index of the pressed cell in X and column index in Y; (-1,-1) when no press is held.
		/// </summary>
		private static Point CapturedCell = new Point(-1, -1);

		/// <summary>
		/// Paint compares this with each cell's value, not its row index, to pick the playing item;
		/// -1 by default.
		/// </summary>
		public static int PlaybackRow
		{
			get
			{
				return playbackRow;
			}
			set
			{
				playbackRow = value;
			}
		}

		/// <summary>
		/// Row index that shows the button even when it is not the playing item; -1 by default.
		/// </summary>
		public static int CurrentRowHighlight
		{
			get
			{
				return currentRowHighlight;
			}
			set
			{
				currentRowHighlight = value;
			}
		}

		/// <summary>
		/// Pushed only for the captured cell while the pointer is over its button; otherwise Normal
		/// or Inactive, following the grid's Enabled state.
		/// </summary>
		private ButtonState ButtonStatusAt(int rowIndex)
		{
			if (IsButtonPressedAt(rowIndex))
			{
				return ButtonState.Pushed;
			}
			if (Enabled)
			{
				return ButtonState.Normal;
			}
			return ButtonState.Inactive;
		}

		public override object Clone()
		{
			return base.Clone() as AudioControlCell;
		}

		private void DataGridView_MouseMove(object sender, MouseEventArgs e)
		{
			if (DataGridView == null)
			{
				return;
			}
			// Losing capture ends the press: the look is reset and both handlers are detached so
			// they don't pile up over later presses.
			if (!DataGridView.Capture)
			{
				show = false;
				DataGridView.MouseUp -= DataGridView_MouseUp;
				DataGridView.MouseMove -= DataGridView_MouseMove;
				DataGridView.Invalidate();
			}
			else if (DataGridView.Capture && (show != IsOverButton(e.X, e.Y)))
			{
				show = !show;
				DataGridView.Invalidate();
			}
		}

		private void DataGridView_MouseUp(object sender, MouseEventArgs e)
		{
			if (DataGridView == null || !show)
			{
				return;
			}
			DataGridView.MouseUp -= DataGridView_MouseUp;
			DataGridView.MouseMove -= DataGridView_MouseMove;
			show = false;
			// Clearing the captured cell makes IsButtonPressedAt false for every cell.
			CapturedCell = new Point(-1, -1);
			DataGridView.Invalidate();
		}

		/// <summary>
		/// Removes border and padding, with Left and Top padding counted for both sides, then
		/// centres a square of the shorter side; e.g. 30x20 left after insets gives X += 5 and a
		/// 20x20 square.
		/// </summary>
		private Rectangle GetButtonRect(Rectangle cellBounds)
		{
			Rectangle rectangle = BorderWidths(DataGridView.AdvancedCellBorderStyle);
			DataGridViewColumn dataGridViewColumn = DataGridView.Columns[ColumnIndex];
			DataGridViewCellStyle dataGridViewCellStyle = (!dataGridViewColumn.HasDefaultCellStyle) ? Style : dataGridViewColumn.DefaultCellStyle;
			Rectangle result = cellBounds;
			result.X += rectangle.X + dataGridViewCellStyle.Padding.Left;
			result.Y += rectangle.Y + dataGridViewCellStyle.Padding.Top;
			result.Height -= rectangle.Height + dataGridViewCellStyle.Padding.Top * 2;
			result.Width -= rectangle.Width + dataGridViewCellStyle.Padding.Left * 2;
			if (result.Width > result.Height)
			{
				result.X += (result.Width - result.Height) / 2;
				result.Width = result.Height;
			}
			else if (result.Width < result.Height)
			{
				result.Y += (result.Height - result.Width) / 2;
				result.Height = result.Width;
			}
			return result;
		}

		private bool IsButtonPressedAt(int rowIndex)
		{
			return show && rowIndex == CapturedCell.X && ColumnIndex == CapturedCell.Y;
		}

		/// <summary>
		/// e.X and e.Y are relative to the cell, so they are shifted by the cell's location before
		/// testing against the grid-space button rectangle.
		/// </summary>
		private bool IsOverButton(DataGridViewCellMouseEventArgs e)
		{
			Rectangle cellDisplayRectangle = DataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
			Rectangle buttonRect = GetButtonRect(cellDisplayRectangle);
			Point location = cellDisplayRectangle.Location;
			location.X += e.X;
			location.Y += e.Y;
			return buttonRect.Contains(location);
		}

		/// <summary>
		/// Runs from grid-level MouseMove, so it takes a grid-space point and uses the captured
		/// cell rather than this cell.
		/// </summary>
		private bool IsOverButton(int x, int y)
		{
			Rectangle cellDisplayRectangle = DataGridView.GetCellDisplayRectangle(CapturedCell.Y, CapturedCell.X, false);
			return GetButtonRect(cellDisplayRectangle).Contains(new Point(x, y));
		}

		protected override void OnMouseDown(DataGridViewCellMouseEventArgs e)
		{
			if (IsOverButton(e))
			{
				DataGridView.Capture = true;
				show = true;
				// Row goes into X and column into Y, the layout IsButtonPressedAt reads.
				CapturedCell = new Point(e.RowIndex, e.ColumnIndex);
				DataGridView.Invalidate();
				DataGridView.MouseUp += DataGridView_MouseUp;
				DataGridView.MouseMove += DataGridView_MouseMove;
			}
			base.OnMouseDown(e);
		}

		protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
		{
			if ((paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background)
			{
				using (SolidBrush solidBrush = new SolidBrush(cellStyle.BackColor))
				{
					graphics.FillRectangle(solidBrush, cellBounds);
				}
			}
			if ((paintParts & DataGridViewPaintParts.Border) == DataGridViewPaintParts.Border)
			{
				PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
			}
			// The cast requires the cell value to be a boxed int.
			bool isPlaybackItem = PlaybackRow == (int)value;
			if (CurrentRowHighlight == rowIndex || isPlaybackItem)
			{
				Rectangle bounds = GetButtonRect(cellBounds);
				AudioPlaybackUtil.DrawPlayPauseButton(graphics, isPlaybackItem, PlaybackStatus, ButtonStatusAt(rowIndex), bounds, DataGridView.Font);
			}
			else if (ShowTrackNumber)
			{
				TextRenderer.DrawText(graphics, value.ToString(), cellStyle.Font, cellBounds, cellStyle.ForeColor, Color.Transparent, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
			}
		}

		private bool Enabled
		{
			get
			{
				// A cell not attached to a grid counts as enabled.
				return DataGridView == null || DataGridView.Enabled;
			}
		}

		public override Type FormattedValueType
		{
			get
			{
				return typeof(string);
			}
		}

		private static int playbackRow = -1;

		private static int currentRowHighlight = -1;
	}
}
