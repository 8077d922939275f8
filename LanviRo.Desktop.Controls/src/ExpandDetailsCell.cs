using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// Cell that draws an open or closed folder icon for rows whose episode details can be
    /// expanded, and raises ExpandCollapsClick when the icon is pressed.
    /// </summary>
    public class ExpandDetailsCell : DataGridViewCell
    {
        /// <summary>
        /// Static, so one handler subscription covers every cell in every grid. The empty delegate
        /// lets it be raised without a null check.
        /// </summary>
        public static event EventHandler<ExpandDetailsClickEventArgs> ExpandCollapsClick = delegate { };
        private static readonly Size controlSize = new Size(10, 10);
        private static readonly Size paddingSize = new Size(5, 5);
        /// <summary>
        /// Hovered cell, stored as X = row index and Y = column index; (-1, -1) means none. Shared
        /// by all cells, so only one icon can show as hovered.
        /// </summary>
        private static Point OverCell = new Point(-1, -1);

        private static readonly Image OpenFolder = Properties.Resources.OpenFolder;
        private static readonly Image OpenFolderHover = Properties.Resources.OpenFolderHover;
        private static readonly Image ClosedFolder = Properties.Resources.ClosedFolder;
        private static readonly Image ClosedFolderHover = Properties.Resources.ClosedFolderHover;

        /// <summary>
        /// Set by InitStatics. Paint calls GetExpandInfo on it with no null check, so InitStatics
        /// must run before the grid paints.
        /// </summary>
        private static EpisodeListControl episodeListControl = null;
        private static Color highlightBackColor = Color.Empty;
        private static Color selectionBackColor = Color.Empty;
        /// <summary>
        /// Row drawn with the highlight colour and the only row whose icon can show the hover
        /// image; -1 means no row.
        /// </summary>
        private static int currentRowHighlight = -1;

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
        /// Overriden to determine the preferred size.
        /// </summary>
        protected override Size GetPreferredSize(Graphics graphics, DataGridViewCellStyle cellStyle, int rowIndex, Size constraintSize)
        {
            // Icon plus padding: 10x10 + 5x5 gives a preferred size of 15x15.
            return Size.Add(controlSize, paddingSize);
        }

        /// <summary>
        /// Initialize statics.
        /// </summary>
        public static void InitStatics(EpisodeListControl newEpisodeListControl, Color newHighlightBackColor, Color newSelectionBackColor)
        {
            episodeListControl = newEpisodeListControl;
            highlightBackColor = newHighlightBackColor;
            selectionBackColor = newSelectionBackColor;
            CurrentRowHighlight = -1;
            OverCell = new Point(-1, -1);
        }

        /// <summary>
        /// Overriden clone method to correctly propagate property values.
        /// </summary>
        /// <returns>The new cell.</returns>
        public override object Clone()
        {
            ExpandDetailsCell cell = base.Clone() as ExpandDetailsCell;
            return cell;
        }

        /// <summary>
        /// Determines the location of the potential button based on the cell bounds.
        /// </summary>
        /// <param name="cellBounds">The cell bounds.</param>
        /// <returns>The bounds of the button.</returns>
        private Rectangle GetButtonRect(Rectangle cellBounds)
        {
            // Places the icon in grid-client coordinates: it starts after the left border and
            // padding, sits a fixed 6 px below the cell top, and is always 10x10.
            Rectangle borderWidths = BorderWidths(this.DataGridView.AdvancedCellBorderStyle);
            DataGridViewColumn col = this.DataGridView.Columns[this.ColumnIndex];
            // Padding comes from the column default style when one is set, otherwise from the
            // cell's own style.
            DataGridViewCellStyle style = col.HasDefaultCellStyle ? col.DefaultCellStyle : this.Style;
            Rectangle buttonRect = cellBounds;
            buttonRect.X += borderWidths.X + style.Padding.Left;
            buttonRect.Y = cellBounds.Top + 6;
            buttonRect.Height = controlSize.Height;
            buttonRect.Width = controlSize.Width;
            return buttonRect;
        }

        /// <summary>
        /// Indicating whether mouse pointer hovers over the button.
        /// </summary>
        /// <param name="e">The mouse event args.</param>
        /// <returns>True if the mouse pointer is over the button.</returns>
        private bool IsOverButton(DataGridViewCellMouseEventArgs e)
        {
            // e.X and e.Y are relative to the cell, so the cell origin is added to compare them
            // with the client-coordinate button rectangle.
            Rectangle cellBounds = this.DataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
            Rectangle buttonRect = GetButtonRect(cellBounds);
            Point cellLocation = cellBounds.Location;
            cellLocation.X += e.X;
            cellLocation.Y += e.Y;
            return buttonRect.Contains(cellLocation);
        }

        /// <summary>
        /// Indicating whether mouse pointer hovers over the button. 
        /// </summary>
        /// <param name="x">The x-location of the mouse pointer.</param>
        /// <param name="y">The y-location of the mouse pointer.</param>
        /// <returns>True if the mouse pointer is over the button.</returns>
        private bool IsOverButton(int x, int y)
        {
            Rectangle cellBounds = this.DataGridView.GetCellDisplayRectangle(OverCell.Y, OverCell.X, false);
            Rectangle buttonRect = GetButtonRect(cellBounds);
            bool isOverButton = buttonRect.Contains(new Point(x, y));
            return isOverButton;
        }

        /// <summary>
        /// Raises the mouse move event.
        /// </summary>
        /// <param name="e">A DataGridViewCellMouseEventArgs to the event args.</param>
        protected override void OnMouseMove(DataGridViewCellMouseEventArgs e)
        {
            if (IsOverButton(e))
            {
                // Repaints only when the hovered cell changes, so moving within one icon causes no
                // repaint. OverCell is not cleared when the pointer leaves the icon.
                if (OverCell.X != e.RowIndex || OverCell.Y != e.ColumnIndex)
                {
                    OverCell = new Point(e.RowIndex, e.ColumnIndex);
                    DataGridView.Invalidate();
                }
            }

            base.OnMouseMove(e);
        }

        /// <summary>
        /// Raises the mouse down event.
        /// </summary>
        /// <param name="e">A DataGridViewCellMouseEventArgs to the event args.</param>
        protected override void OnMouseDown(DataGridViewCellMouseEventArgs e)
        {
            if (IsOverButton(e))
            {
                // Fires on mouse down, not on release. The raised row index is the one under the
                // pointer.
                ExpandCollapsClick(this, new ExpandDetailsClickEventArgs(e.RowIndex, episodeListControl));
            }

            base.OnMouseDown(e);
        }

        /// <summary>
        /// Paints a button cell.
        /// </summary>
        /// <param name="graphics">A Graphics that represents the graphics surface to paint.</param>
        /// <param name="clipBounds">A Rectangle that represents the area of the cell that needs to be painted.</param>
        /// <param name="cellBounds">A Rectangle that contains the bounds of the cell.</param>
        /// <param name="rowIndex">The index of the row that contains the cell.</param>
        /// <param name="cellState">A bitwise combination of DataGridViewElementStates values that specify the state of the cell.</param>
        /// <param name="value">The data of the DataGridViewCell to paint.</param>
        /// <param name="formattedValue">The formatted data of the DataGridViewCell to paint.</param>
        /// <param name="errorText">An error message that is associated with the cell.</param>
        /// <param name="cellStyle">A DataGridViewCellStyle that contains the formatting and style information about the cell.</param>
        /// <param name="advancedBorderStyle">A DataGridViewAdvancedBorderStyle that contains the border styles of the cell to paint.</param>
        /// <param name="paintParts">A bitwise combination of the DataGridViewPaintParts values that specifies which parts of the cell need to be painted.</param>
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState,
            object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            Color backgroundColor;

            // Paint the background
            if ((paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background)
            {
                // Highlight wins over selection. Color.Empty means that colour was never set, so
                // the next rule applies.
                if (rowIndex == CurrentRowHighlight && highlightBackColor != Color.Empty)
                {
                    backgroundColor = highlightBackColor;
                }
                else if ((cellState & DataGridViewElementStates.Selected) != 0 && selectionBackColor != Color.Empty)
                {
                    backgroundColor = selectionBackColor;
                }
                else
                {
                    backgroundColor = cellStyle.BackColor;
                }

                using (var cellBackground = new SolidBrush(backgroundColor))
                {
                    graphics.FillRectangle(cellBackground, cellBounds);
                }
            }

            // Paint the cell borders
            if ((paintParts & DataGridViewPaintParts.Border) == DataGridViewPaintParts.Border)
            {
                PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
            }

            // Paint the button rectangle
            Rectangle buttonRect = GetButtonRect(cellBounds);
            // Hover is worked out from the live cursor position while painting, because the mouse
            // events alone do not repaint when the pointer leaves.
            Point mousePos = this.DataGridView.PointToClient(Cursor.Position);
            bool isOverButton = rowIndex == CurrentRowHighlight && IsOverButton(mousePos.X, mousePos.Y);
            var expandInfo = episodeListControl.GetExpandInfo(rowIndex);
            // Rows that are not expandable get only their background and borders.
            if (expandInfo.Expandable)
            {
                Image clipArt;
                if (expandInfo.Expanded)
                {
                    clipArt = isOverButton ? OpenFolderHover : OpenFolder;
                }
                else
                {
                    clipArt = isOverButton ? ClosedFolderHover : ClosedFolder;
                }

                graphics.DrawImageUnscaled(clipArt, buttonRect);
            }
        }

        /// <summary>
        /// Gets the type of the formatted values.
        /// </summary>
        public override Type FormattedValueType
        {
            get
            {
                return typeof(string);
            }
        }
    }

    /// <summary>
    /// Tag carries the EpisodeListControl passed to InitStatics.
    /// </summary>
    public class ExpandDetailsClickEventArgs : EventArgs
    {
        public int Row { get; private set; }

        public object Tag { get; private set; }

        public ExpandDetailsClickEventArgs(int row, object tag)
        {
            Row = row;
            Tag = tag;
        }
    }
}
