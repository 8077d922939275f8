/*
 * A DataGridView button cell for store track rows that draws one of three things over the base
 * cell. If the row's track is found in the static Downloads table with a state other than None or
 * DownloadComplete, it draws that purchase's text, with a progress pie while downloading. If the
 * track is sold only with its album, it draws a note instead. If the track can be bought, it draws
 * a rounded gradient button whose look depends on the press state shared by all buy cells.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using LanviRo.Desktop.Controls.Properties;
using LanviRo.Infrastructure.Themes;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// Buy button of a store track row. While the track is being bought its purchase state is shown
    /// instead, with a progress pie during the download. Album-only tracks show a note that the
    /// track comes only with the album. All cells share one press state.
    /// </summary>
    public class BuyButtonCell : DataGridButtonCell
    {
        /// <summary>
        /// Purchases in progress, keyed by the track's sequence number; shared by every grid.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2211:NonConstantFieldsShouldNotBeVisible")]
        public static Dictionary<int, TrackPurchase> Downloads = new Dictionary<int, TrackPurchase>();

        /// <summary>
        /// A single press state shared by every buy cell in every grid, which is why
        /// ResetBuyButtonState is static.
        /// </summary>
        private static readonly GridButtonState buyButtonState = new GridButtonState();

        /// <summary>
        /// A single pie instance is reused for every row's download progress.
        /// </summary>
        private static readonly Pie ProgressPie = new Pie(Color.DarkGreen);

        private const int PieSize = 14;

        public BuyButtonCell()
            : base(buyButtonState, 19)
        {
        }

        /// <summary>
        /// Releases a pressed buy button in every grid.
        /// </summary>
        public static void ResetBuyButtonState()
        {
            buyButtonState.ShowPressed = false;
            // (-1, -1) names no cell, so no cell counts as captured after a reset.
            buyButtonState.CapturedCell = new Point(-1, -1);
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState,
            object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // The base cell paints first, and everything below is drawn on top of it.
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);

            // Rows not bound to a ThemeManager.Track get nothing beyond the base painting.
            var track = DataGridView.Rows[rowIndex].DataBoundItem as ThemeManager.Track;
            if (track == null)
                return;

            Rectangle buttonRect = GetButtonRect(cellBounds);

            TrackPurchase purchase;
            // The purchase state takes priority over the button: a track being bought shows its
            // progress even if it could be bought again.
            if (Downloads.TryGetValue(track.SequenceNumber, out purchase) &&
                purchase.PurchaseState != PurchaseTransactionState.None &&
                purchase.PurchaseState != PurchaseTransactionState.DownloadComplete)
            {
                Rectangle textRect = buttonRect;
                if (purchase.PurchaseState == PurchaseTransactionState.Downloading)
                {
                    // The pie is a 14-pixel square at the left, centred vertically: in a
                    // 20-pixel-high button its top is 3 pixels below the button's top.
                    var pieRect = new Rectangle(buttonRect.Left, buttonRect.Top + (buttonRect.Height - PieSize) / 2, PieSize, PieSize);
                    ProgressPie.Draw(graphics, purchase.Progress, pieRect);
                    // The text then starts 14 + 4 = 18 pixels to the right and loses the same
                    // width, so it never overlaps the pie.
                    textRect.X += PieSize + 4;
                    textRect.Width -= PieSize + 4;
                }
                TextRenderer.DrawText(graphics, purchase.ToString(), cellStyle.Font, textRect, cellStyle.ForeColor,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
                return;
            }

            if (track.IsForAlbumOnly)
            {
                // The album-only note uses the whole cell rather than the button rectangle and may
                // wrap onto several lines.
                TextRenderer.DrawText(graphics, Resources.BuyButtonColumnAlbumOnly, cellStyle.Font, cellBounds, Color.FromArgb(94, 94, 94),
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
                return;
            }

            // A track that is not for sale and has no purchase in progress shows only the base
            // cell.
            if (!track.CanPurchase)
                return;

            // A formatted value that is not a string draws a button with no text.
            string text = formattedValue as string ?? string.Empty;
            using (GraphicsPath buttonPath = ExtendedGraphics.CreateRoundRectanglePath(buttonRect, ButtonBorderRadius, ButtonBorderWidth, Corners.AllCorners))
            {
                // The gradient follows the button's status for this row, such as pressed or under
                // the mouse, taken from the shared state.
                using (LinearGradientBrush bgBrush = CommonItemsPaint.CreateButtonBrush(ButtonStatusAt(rowIndex), buttonPath.GetBounds()))
                {
                    graphics.FillPath(bgBrush, buttonPath);
                }
                using (var borderPen = new Pen(ButtonBorderColor, ButtonBorderWidth))
                {
                    graphics.DrawPath(borderPen, buttonPath);
                }
                CommonItemsPaint.DrawButtonText(graphics, buttonRect, cellStyle.Font, cellStyle.ForeColor, Color.White, text);
            }
        }

        /// <summary>
        /// Declares string as the formatted type, matching the string that Paint expects in
        /// formattedValue.
        /// </summary>
        public override Type FormattedValueType
        {
            get { return typeof(string); }
        }
    }
}
