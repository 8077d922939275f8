using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using LanviRo.Desktop.Controls.Properties;

#pragma warning disable 1591
#pragma warning disable 0169
namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// Fixed 30 px column that the user cannot resize.
    /// </summary>
    public class PlayControlColumn : DataGridViewColumn
    {
        public PlayControlColumn()
            : base(new PlayControlCell())
        {
            Width = 30;
            Resizable = DataGridViewTriState.False;
        }
    }

    /// <summary>
    /// Play button that shows only on the highlighted row. It uses mouse capture so PlayClick fires
    /// only when the press and the release both land on the button.
    /// </summary>
    public class PlayControlCell : DataGridViewCell
    {
        public static event EventHandler<PlayControlClickEventArgs> PlayClick = delegate { };
        private static readonly Size controlSize = new Size(19, 19);
        private static readonly Size paddingSize = new Size(5, 5);
        /// <summary>
        /// Pressed cell as X = row index and Y = column index; (-1, -1) means none. All static, so
        /// only one press can be tracked at a time across all cells.
        /// </summary>
        private static Point CapturedCell = new Point(-1, -1);
        /// <summary>
        /// True while the captured button should be drawn pushed, that is, while the held mouse is
        /// over it.
        /// </summary>
        private static bool show = false;
        private static object tag = null;
        private static Color highlightBackColor = Color.Empty;
        private static Color selectionBackColor = Color.Empty;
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
        protected override Size GetPreferredSize(Graphics graphics,
            DataGridViewCellStyle cellStyle, int rowIndex, Size constraintSize)
        {
            return Size.Add(controlSize, paddingSize);
        }

        /// <summary>
        /// Initialize statics.
        /// </summary>
        public static void InitStatics(object newTag, Color newHighlightBackColor, Color newSelectionBackColor)
        {
            tag = newTag;
            highlightBackColor = newHighlightBackColor;
            selectionBackColor = newSelectionBackColor;
            CurrentRowHighlight = -1;
            CapturedCell = new Point(-1, -1);
        }

        private bool Enabled
        {
            get
            {
                // A cell not yet added to a grid counts as enabled.
                return (this.DataGridView == null || this.DataGridView.Enabled);
            }
        }

        /// <summary>
        /// Determines the current button status.
        /// </summary>
        /// <param name="rowIndex">The row index of the cell.</param>
        /// <returns>The state of the button.</returns>
        private ButtonState ButtonStatusAt(int rowIndex)
        {
            if (IsButtonPressedAt(rowIndex))
            {
                return ButtonState.Pushed;
            }

            return (Enabled) ? ButtonState.Normal : ButtonState.Inactive;
        }

        /// <summary>
        /// Overriden clone method to correctly propagate property values.
        /// </summary>
        /// <returns>The new cell.</returns>
        public override object Clone()
        {
            PlayControlCell cell = base.Clone() as PlayControlCell;
            return cell;
        }

        /// <summary>
        /// Handles MouseMove on the grid.
        /// </summary>
        /// <param name="sender">An Object that represents the grid.</param>
        /// <param name="e">A MouseEvenArgs that contains the event data.</param>
        private void DataGridView_MouseMove(object sender, MouseEventArgs e)
        {
            // These grid-level handlers are attached only while a press is held, and are removed
            // on release or when capture is lost.
            if (this.DataGridView == null)
            {
                return;
            }

            // Capture lost, for example through focus change: cancel the press without raising a
            // click.
            if (!this.DataGridView.Capture)
            {
                show = false;
                this.DataGridView.MouseUp -= DataGridView_MouseUp;
                this.DataGridView.MouseMove -= DataGridView_MouseMove;
                this.DataGridView.Invalidate();
                return;
            }

            if (this.DataGridView.Capture)
            {
                // Toggles the pushed look as the held mouse moves on or off the button, repainting
                // only when that changes.
                if (show != IsOverButton(e.X, e.Y))
                {
                    show = (!show);
                    this.DataGridView.Invalidate();
                }
            }
        }

        /// <summary>
        /// Handles MouseUp on the grid.
        /// </summary>
        /// <param name="sender">An Object that represents the grid.</param>
        /// <param name="e">A MouseEvenArgs that contains the event data.</param>
        private void DataGridView_MouseUp(object sender, MouseEventArgs e)
        {
            if (this.DataGridView == null)
            {
                return;
            }

            // If the mouse was dragged off the button, show is false and the handlers stay
            // attached until the next move finds capture released.
            if (show)
            {
                this.DataGridView.MouseUp -= DataGridView_MouseUp;
                this.DataGridView.MouseMove -= DataGridView_MouseMove;
                show = false;
                if(IsOverButton(e.X, e.Y))
                {
                    // Click fires on release, only if the pointer is still over the button; it
                    // reports the row that was pressed.
                    PlayClick(this, new PlayControlClickEventArgs(CapturedCell.X, tag));
                }
                CapturedCell = new Point(-1, -1);
                this.DataGridView.Invalidate();
            }
        }

        /// <summary>
        /// Determines the location of the potential button based on the cell bounds.
        /// </summary>
        /// <param name="cellBounds">The cell bounds.</param>
        /// <returns>The bounds of the button.</returns>
        private Rectangle GetButtonRect(Rectangle cellBounds)
        {
            Rectangle borderWidths = BorderWidths(this.DataGridView.AdvancedCellBorderStyle);
            DataGridViewColumn col = this.DataGridView.Columns[ColumnIndex];
            DataGridViewCellStyle style = (col.HasDefaultCellStyle) ? col.DefaultCellStyle : Style;
            Rectangle buttonRect = cellBounds;
            buttonRect.X += borderWidths.X + style.Padding.Left;
            // Centred vertically: for a 24 px row, 24 - 19 = 5, 5 / 2 = 2, so the button sits 2 px
            // below the top.
            buttonRect.Y = cellBounds.Top +
                (cellBounds.Height - controlSize.Height)/2;
            buttonRect.Height = controlSize.Height;
            buttonRect.Width = controlSize.Width;
            return buttonRect;
        }

        /// <summary>
        /// Indicating whether button is pressed.
        /// </summary>
        /// <param name="rowIndex">The row index of the cell.</param>
        /// <returns>True if the button is pressed.</returns>
        private bool IsButtonPressedAt(int rowIndex)
        {
            return (show && rowIndex == CapturedCell.X && ColumnIndex == CapturedCell.Y);
        }

        /// <summary>
        /// Indicating whether mouse pointer hovers over the button.
        /// </summary>
        /// <param name="e">The mouse event args.</param>
        /// <returns>True if the mouse pointer is over the button.</returns>
        private bool IsOverButton(DataGridViewCellMouseEventArgs e)
        {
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
            // CapturedCell holds (row, column), so its Y is passed as the column and its X as the
            // row.
            Rectangle cellBounds = this.DataGridView.GetCellDisplayRectangle(CapturedCell.Y, CapturedCell.X, false);
            Rectangle buttonRect = GetButtonRect(cellBounds);
            bool isOverButton = buttonRect.Contains(new Point(x, y));
            return isOverButton;
        }

        /// <summary>
        /// Raises the mouse down event.
        /// </summary>
        /// <param name="e">A DataGridViewCellMouseEventArgs to the event args.</param>
        protected override void OnMouseDown(DataGridViewCellMouseEventArgs e)
        {
            if (IsOverButton(e))
            {
                // Capture sends the mouse up to the grid even if it is released outside, so the
                // press always ends.
                this.DataGridView.Capture = true;
                show = true;
                CapturedCell = new Point(e.RowIndex, e.ColumnIndex);
                this.DataGridView.Invalidate();
                this.DataGridView.MouseUp += DataGridView_MouseUp;
                this.DataGridView.MouseMove += DataGridView_MouseMove;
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
            if (rowIndex == CurrentRowHighlight)
            {
                var buttonRect = GetButtonRect(cellBounds);
                AudioPlaybackUtil.DrawPlayPauseButton(graphics, true, StreamingPlaybackStatus.Stopped, ButtonStatusAt(rowIndex), buttonRect, DataGridView.Font);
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

    public class PlayControlClickEventArgs : EventArgs
    {
        public int Row { get; private set; }

        public object Tag { get; private set; }

        public PlayControlClickEventArgs(int row, object tag)
        {
            Row = row;
            Tag = tag;
        }
    }
}
