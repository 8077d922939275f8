/*
 * Draws download buttons inside grid cells and tracks presses on them. DataGridButtonCell holds
 * the shared press logic. When the mouse goes down over a button, it captures the mouse, records
 * the cell in a GridButtonState, and attaches grid MouseMove and MouseUp handlers. Those handlers
 * switch the pressed look as the pointer leaves or returns to the button. They clear the state and
 * detach themselves on release, or once capture is gone. DownloadButtonCell paints the row
 * background, then a rounded Download button, or a progress pie with a Cancel button while a
 * download is running or pending. All download cells share one static GridButtonState, so only one
 * of them can show as pressed at a time.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Solbenex.Repository;
using LanviRo.Desktop.Controls.Properties;

#pragma warning disable 1591
#pragma warning disable 0169
namespace LanviRo.Desktop.Controls
{
    public class DownloadButtonColumn : DataGridViewColumn
    {
        /// <summary>
        /// The column is a fixed 30 pixels wide and cannot be resized; each cell copies its
        /// template from a new DownloadButtonCell.
        /// </summary>
        public DownloadButtonColumn()
            : base(new DownloadButtonCell())
        {
            Width = 30;
            Resizable = DataGridViewTriState.False;
        }
    }

    /// <summary>
    /// Subclasses pass in the GridButtonState, so every cell given the same object shares a single
    /// pressed button.
    /// </summary>
    public abstract class DataGridButtonCell : DataGridViewCell
    {
        public Color ButtonBorderColor { get; set; }

        public float ButtonBorderRadius { get; set; }

        public float ButtonBorderWidth { get; set; }

        /// <summary>
        /// CapturedCell keeps the row in X and the column in Y, and ShowPressed controls whether
        /// that cell is drawn pushed.
        /// </summary>
        private readonly GridButtonState gridButtonState;

        // -1 for no fixed height
        private readonly int fixedButtonHeight;

        /// <summary>
        /// A fixedButtonHeight of zero or less keeps the height computed by DataGridUtility.
        /// </summary>
        protected DataGridButtonCell(GridButtonState gridButtonState, int fixedButtonHeight)
        {
            this.gridButtonState = gridButtonState;
            this.fixedButtonHeight = fixedButtonHeight;
            ButtonBorderRadius = 3; // By default use the modern theme for button border radius.
            ButtonBorderWidth = 1; // By default use the modern theme for button border width.
            ButtonBorderColor = Color.FromArgb(66, 66, 66); // By default use the modern theme for button border color.
        }

        /// <summary>
        /// Copies the three border settings onto the clone made by the base class, so the clone
        /// looks the same as its template.
        /// </summary>
        public override object Clone()
        {
            DataGridButtonCell cell = (DataGridButtonCell)base.Clone();
            cell.ButtonBorderColor = ButtonBorderColor;
            cell.ButtonBorderWidth = ButtonBorderWidth;
            cell.ButtonBorderRadius = ButtonBorderRadius;
            return cell;
        }

        /// <summary>
        /// This is true only while ShowPressed is set and both row and column match. For example,
        /// with CapturedCell (4,2), row 4 in column 2 is pressed, but row 4 in column 3 is not.
        /// </summary>
        protected bool IsButtonPressedAt(int rowIndex)
        {
            if (gridButtonState.ShowPressed && rowIndex == gridButtonState.CapturedCell.X)
            {
                return (ColumnIndex == gridButtonState.CapturedCell.Y);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The pushed check comes first, so a captured button shows as pushed even when the cell
        /// would otherwise be inactive.
        /// </summary>
        protected ButtonState ButtonStatusAt(int rowIndex)
        {
            if (IsButtonPressedAt(rowIndex))
            {
                return ButtonState.Pushed;
            }

            return (Enabled) ? ButtonState.Normal : ButtonState.Inactive;
        }

        /// <summary>
        /// Handles MouseMove on the grid.
        /// </summary>
        /// <param name="sender">An Object that represents the grid.</param>
        /// <param name="e">A MouseEvenArgs that contains the event data.</param>
        private void DataGridView_MouseMove(object sender, MouseEventArgs e)
        {
            // Once the grid has lost capture, the press is abandoned: the state is cleared, both
            // handlers are detached so they do not pile up, and the grid is repainted.
            if (!DataGridView.Capture)
            {
                ResetButtonState();
                DataGridView.MouseUp -= DataGridView_MouseUp;
                DataGridView.MouseMove -= DataGridView_MouseMove;
                DataGridView.Invalidate();
            }
            else if (DataGridView.Capture)
            {
                // The grid is invalidated only when the pointer's over-button status changes.
                // Dragging off the button makes it look released, and dragging back on makes it
                // look pressed again.
                if (gridButtonState.ShowPressed != IsOverButton(e.X, e.Y))
                {
                    gridButtonState.ShowPressed = !gridButtonState.ShowPressed;
                    DataGridView.Invalidate();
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
            // If the button is released off the button, ShowPressed is already false and nothing
            // happens here. The handlers are then detached later by the MouseMove path, once the
            // grid no longer has capture.
            if (gridButtonState.ShowPressed)
            {
                DataGridView.MouseUp -= DataGridView_MouseUp;
                DataGridView.MouseMove -= DataGridView_MouseMove;
                ResetButtonState();
                DataGridView.Invalidate();
            }
        }

        /// <summary>
        /// The point (-1,-1) matches no row or column, so after a reset no cell reports a pressed
        /// button.
        /// </summary>
        public void ResetButtonState()
        {
            gridButtonState.ShowPressed = false;
            gridButtonState.CapturedCell = new Point(-1, -1);
        }

        /// <summary>
        /// Uses the column's default style padding when one is set, and the cell's own style
        /// otherwise. A fixed height centres the button vertically: cell top 100, height 30 and
        /// fixed height 19 give Y = 100 + 11/2 = 105.
        /// </summary>
        protected Rectangle GetButtonRect(Rectangle cellBounds)
        {
            Rectangle borderWidths = BorderWidths(DataGridView.AdvancedCellBorderStyle);
            DataGridViewColumn col = DataGridView.Columns[ColumnIndex];
            DataGridViewCellStyle style = col.HasDefaultCellStyle ? col.DefaultCellStyle : Style;

            Rectangle buttonRect = DataGridUtility.GetButtonRectangleForCell(cellBounds, borderWidths, style.Padding);
            if (fixedButtonHeight > 0)
            {
                buttonRect.Height = fixedButtonHeight;
                buttonRect.Y = cellBounds.Top + (cellBounds.Height - fixedButtonHeight) / 2;
            }
            return buttonRect;
        }

        /// <summary>
        /// The event's X and Y are relative to the cell, so the cell's display location is added to
        /// compare them in grid coordinates.
        /// </summary>
        private bool IsOverButton(DataGridViewCellMouseEventArgs e)
        {
            Rectangle cellBounds = DataGridView.GetCellDisplayRectangle(e.ColumnIndex, e.RowIndex, false);
            Rectangle buttonRect = GetButtonRect(cellBounds);
            Point cellLocation = cellBounds.Location;
            cellLocation.X += e.X;
            cellLocation.Y += e.Y;
            return buttonRect.Contains(cellLocation);
        }

        /// <summary>
        /// Here x and y are grid client coordinates. GetCellDisplayRectangle takes the column
        /// first, so the stored Y (column) is passed before X (row).
        /// </summary>
        private bool IsOverButton(int x, int y)
        {
            Rectangle cellBounds = DataGridView.GetCellDisplayRectangle(gridButtonState.CapturedCell.Y, gridButtonState.CapturedCell.X, false);
            Rectangle buttonRect = GetButtonRect(cellBounds);
            bool isOverButton = buttonRect.Contains(new Point(x, y));
            return isOverButton;
        }

        /// <summary>
        /// Capturing the mouse keeps the grid receiving MouseMove and MouseUp while the pointer is
        /// outside the cell. The handlers attached here are detached by the MouseUp or MouseMove
        /// path.
        /// </summary>
        protected override void OnMouseDown(DataGridViewCellMouseEventArgs e)
        {
            if (IsOverButton(e))
            {
                DataGridView.Capture = true;
                gridButtonState.ShowPressed = true;
                gridButtonState.CapturedCell = new Point(e.RowIndex, e.ColumnIndex);
                DataGridView.Invalidate();
                DataGridView.MouseUp += DataGridView_MouseUp;
                DataGridView.MouseMove += DataGridView_MouseMove;
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Paints only the background and borders; DownloadButtonCell overrides this to also draw
        /// the button.
        /// </summary>
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState,
            object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // Paint the background
            if ((paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background)
            {
                using (var cellBackground = new SolidBrush(cellStyle.BackColor))
                {
                    graphics.FillRectangle(cellBackground, cellBounds);
                }
            }

            // Paint the cell borders
            if ((paintParts & DataGridViewPaintParts.Border) == DataGridViewPaintParts.Border)
            {
                PaintBorder(graphics, clipBounds, cellBounds,
                            cellStyle, advancedBorderStyle);
            }
        }

        /// <summary>
        /// A cell not yet attached to a grid counts as enabled.
        /// </summary>
        private bool Enabled
        {
            get
            {
                return (DataGridView == null || DataGridView.Enabled);
            }
        }

        /// <summary>
        /// Gets the type of the formatted values.
        /// </summary>
        public override Type FormattedValueType
        {
            get
            {
                return typeof (string);
            }
        }
    }

    /// <summary>
    /// The static members are shared by every download cell: the Downloads map, the press state and
    /// the single progress pie.
    /// </summary>
    public class DownloadButtonCell : DataGridButtonCell
    {
        /// <summary>
        /// Holds the row painted with EpisodeListControl.HighlightColor; -1 matches no row.
        /// </summary>
        public static int CurrentRowHighlight{ get; set; }

        /// <summary>
        /// Paint in this class reads this static flag, not the grid's enabled state used by the
        /// base ButtonStatusAt. Its default is false, so no buttons are drawn until it is set to
        /// true.
        /// </summary>
        public static bool Enabled { get; set; }

        [SuppressMessage("Microsoft.Usage", "CA2211:NonConstantFieldsShouldNotBeVisible")]
        public static Dictionary<int, TrackPurchase> Downloads = new Dictionary<int, TrackPurchase> ();

        private static readonly GridButtonState downloadButtonState = new GridButtonState();

        private static readonly Pie ProgressPie = new Pie(Color.DarkGreen);

        /// <summary>
        /// Buttons get a fixed height of 19 pixels and are centred vertically by GetButtonRect.
        /// </summary>
        public DownloadButtonCell()
            : base(downloadButtonState, 19)
        {
            ButtonBorderRadius = 3; // By default use the modern theme for button border radius.
            ButtonBorderWidth = 1; // By default use the modern theme for button border width.
            ButtonBorderColor = Color.FromArgb(66, 66, 66); // By default use the modern theme for button border color.
            // Every construction resets the shared highlight row to -1.
            CurrentRowHighlight = -1;
        }

        /// <summary>
        /// The preferred size is a fixed 100 by 24, whatever the style or constraint.
        /// </summary>
        protected override Size GetPreferredSize(Graphics graphics,
                DataGridViewCellStyle cellStyle, int rowIndex, Size constraintSize)
        {
            return new Size(100, 24);
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState,
            object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            Color backgroundColor;

            // Paint the background
            if ((paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background)
            {
                // The highlighted row takes priority over the selection colour.
                if (rowIndex == CurrentRowHighlight)
                {
                    backgroundColor = EpisodeListControl.HighlightColor;
                }
                else if ((cellState & DataGridViewElementStates.Selected) != 0)
                {
                    backgroundColor = cellStyle.SelectionBackColor;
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

            // The row must be bound to an IPodcastMedia, because the cast is not checked.
            var ipodcast = (IPodcastMedia)DataGridView.Rows[rowIndex].DataBoundItem;
            // Disabled or already downloaded rows get only their background and borders.
            if (!Enabled || ipodcast.Status == MediaStatus.Downloaded)
            {
                return;
            }

            // Paint the button rectangle
            var buttonRect = GetButtonRect(cellBounds);
            // The button is at most 85 pixels wide, or narrower to fit a smaller cell.
            buttonRect.Width = Math.Min(85, cellBounds.Width);


            string buttonText;

            // if downloading buttonrect is smaller and a circle on the left is drawn
            if (ipodcast.Status == MediaStatus.Downloading || ipodcast.Status == MediaStatus.PendingDownload)
            {
                Rectangle circle = GetButtonCircle(cellBounds);

                // A pending download always shows an empty pie.
                float percent = (ipodcast.Status == MediaStatus.PendingDownload) ? 0.0f : ipodcast.DownloadPercentage;
                ProgressPie.Draw(graphics, percent, circle);

                // The button is moved to the right of the pie, leaving a 3-pixel gap. For example,
                // an 85-pixel button and a pie 12 wide ending at X 15 give a button 70 wide
                // starting at X 18.
                buttonRect.Width = buttonRect.Width - circle.Width - 3;
                buttonRect.X = circle.Right + 3;
                buttonText = Properties.Resources.Cancel;
            }
            else // fill button rect
            {
                // The button is centred: a 100-pixel cell with an 85-pixel button puts it 7 pixels
                // from the cell's left edge.
                buttonRect.X = cellBounds.Left + ((cellBounds.Width - buttonRect.Width) / 2);
                buttonText = Resources.Download;
            }

            using (GraphicsPath buttonPath = ExtendedGraphics.CreateRoundRectanglePath(buttonRect, ButtonBorderRadius, ButtonBorderWidth, Corners.AllCorners))
            {
                // The fill brush depends on ButtonStatusAt, so the captured button is painted
                // pushed.
                using (LinearGradientBrush bgBrush = CommonItemsPaint.CreateButtonBrush(ButtonStatusAt(rowIndex), buttonPath.GetBounds()))
                {
                    graphics.FillPath(bgBrush, buttonPath);
                }

                using (Pen borderPen = new Pen(ButtonBorderColor, ButtonBorderWidth))
                {
                    graphics.DrawPath(borderPen, buttonPath);
                }

                CommonItemsPaint.DrawButtonText(graphics, buttonRect, cellStyle.Font, cellStyle.ForeColor, Color.White, buttonText);
            }
        }

        /// <summary>
        /// The circle's side is two thirds of the smaller button dimension, using integer division.
        /// It is centred vertically and placed 3 pixels from the left. For example, a 19-high
        /// button gives a side of (19/3)*2 = 12 and moves down (19-12)/2 = 3 pixels.
        /// </summary>
        private Rectangle GetButtonCircle(Rectangle cellBounds)
        {
            Rectangle buttonRect = GetButtonRect(cellBounds);
            int newSize = 0;
            if (buttonRect.Width > buttonRect.Height)
            {
                newSize = (buttonRect.Height / 3) * 2;
                buttonRect.Y += ((buttonRect.Height - newSize) / 2);
            }
            else if (buttonRect.Width <= buttonRect.Height)
            {
                newSize = (buttonRect.Width / 3) * 2;
                buttonRect.Y += ((buttonRect.Height - newSize) / 2);
            }
            buttonRect.Height = newSize;
            buttonRect.Width = newSize;
            buttonRect.X = buttonRect.X + 3;
            return buttonRect;
        }

        public override Type FormattedValueType
        {
            get
            {
                return typeof(string);
            }
        }
    }
}
