/*
 * Custom grid cell that draws a track's title from the row's bound ThemeManager.Track. Explicit
 * tracks also get a red "[Explicit]" label at the right edge, and the title is truncated with an
 * ellipsis to fit.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using LanviRo.Infrastructure.Themes;

namespace LanviRo.Desktop.Controls
{
    public class StoreTitleCell : DataGridViewCell
    {
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
                                      DataGridViewElementStates cellState, object value, object formattedValue, string errorText,
                                      DataGridViewCellStyle cellStyle,
                                      DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            // The row must be bound to a ThemeManager.Track, because the cell's own value and
            // formattedValue are not used for drawing.
            ThemeManager.Track track = (ThemeManager.Track)DataGridView.Rows[rowIndex].DataBoundItem;
            if ((paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background)
            {
                using (SolidBrush cellBackground = new SolidBrush(cellStyle.BackColor))
                {
                    graphics.FillRectangle(cellBackground, cellBounds);
                }
            }
            if ((paintParts & DataGridViewPaintParts.Border) == DataGridViewPaintParts.Border)
            {
                PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
            }
            // widthTaken is the label's measured width. For example, a width of 60 in a 200-pixel
            // cell places the label at Right - 60 and leaves the title 140 pixels.
            int widthTaken = 0;
            if (track.IsExplicit)
            {
                Size size = TextRenderer.MeasureText("[Explicit]", cellStyle.Font);
                widthTaken = size.Width;
                Rectangle cellBoundsExplicit = cellBounds;
                cellBoundsExplicit.X = cellBoundsExplicit.Right - widthTaken;
                cellBoundsExplicit.Width = widthTaken;
                TextRenderer.DrawText(graphics, "[Explicit]", cellStyle.Font, cellBoundsExplicit, Color.FromArgb(204, 0, 0), Color.Transparent, TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
            }
            Rectangle textBounds = cellBounds;
            textBounds.Width -= widthTaken;
            TextRenderer.DrawText(graphics, track.Title, cellStyle.Font, textBounds, cellStyle.ForeColor, Color.Transparent, TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
        }

        /// <summary>
        /// Declares string as the cell's formatted value type for the grid's formatting.
        /// </summary>
        public override Type FormattedValueType
        {
            get
            {
                return typeof(string);
            }
        }
    }
}
