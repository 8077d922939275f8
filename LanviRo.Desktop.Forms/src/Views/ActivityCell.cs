/*
 * Draws each activity row of a DataGridView by hand. Every row shows a title, then either a
 * progress capsule with a detail line or a bold status message, plus a cancel image that sends the
 * row's id to ActivityController.DeleteImportInfo. The cell ignores its own value and reads other
 * cells of the same row: cell 0 holds the int id, cell 1 the title, cell 2 an int status and cell
 * 3 the detail text. Painting and hit-testing both use GetTextRect and GetButtonRect, so the drawn
 * image and the clickable area stay in the same place.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;
using LanviRo.Desktop.Controllers;
using LanviRo.Desktop.Controls;
using Solbenex.Components.Common;

namespace LanviRo.Desktop.Views {
    public class ActivityColumn : DataGridViewColumn {
        public ActivityColumn () {
            CellTemplate = new ActivityCell ();
            Width = 30;
            Resizable = DataGridViewTriState.False;
        }
    }

    public class ActivityCell : DataGridViewCell {

        public Color ButtonBorderColor { get; set; }
        public float ButtonBorderRadius { get; set; }
        public float ButtonBorderWidth { get; set; }

        /// <summary>
        /// Inset on every side of the cell; GetTextRect subtracts it twice, so a 30x60 cell at
        /// (0,0) gives a text rectangle at (5,5) sized 20x25.
        /// </summary>
        private const int pad = 5;

        private readonly Color alternateBackground = Color.FromArgb (0xec, 0xf3, 0xfe);

        private readonly Color fillStartColor = Color.FromArgb (0xc0, 0xd9, 0x4e);
        private readonly Color fillEndColor = Color.FromArgb (0x69, 0xb2, 0x51);

        private readonly Image cancelImage = Desktop.Controls.Properties.Resources.btn_cancel;

        public ActivityCell ()
        {
            ButtonBorderRadius = 3.0f;
            ButtonBorderWidth = 1.0f;
            ButtonBorderColor = Color.FromArgb (0x42, 0x42, 0x42);
        }

        /// <summary>
        /// The grid clones CellTemplate for new rows; without copying these three properties, new
        /// cells would get the constructor defaults instead of the template's values.
        /// </summary>
        public override object Clone ()
        {
            var b = (ActivityCell)base.Clone ();
            b.ButtonBorderColor = ButtonBorderColor;
            b.ButtonBorderWidth = ButtonBorderWidth;
            b.ButtonBorderRadius = ButtonBorderRadius;
            return b;
        }

        /// <summary>
        /// e.X and e.Y are relative to the cell. Adding the cell's display location puts the point
        /// in grid coordinates, which are the same coordinates GetButtonRect is built from.
        /// </summary>
        private bool IsOverButton (DataGridViewCellMouseEventArgs e)
        {
            Rectangle cellRect = DataGridView.GetCellDisplayRectangle (e.ColumnIndex, e.RowIndex, false);
            Rectangle buttonRect = GetButtonRect (cellRect);
            Point hit = cellRect.Location;
            hit.X += e.X;
            hit.Y += e.Y;
            return buttonRect.Contains (hit);
        }

        protected override void OnMouseMove (DataGridViewCellMouseEventArgs e)
        {
            // The cursor is set on the whole grid, so leaving the image area must set it back to
            // Default.
            DataGridView.Cursor = IsOverButton (e) ? Cursors.Hand : Cursors.Default;
            base.OnMouseMove (e);
        }

        protected override void OnMouseDown (DataGridViewCellMouseEventArgs e)
        {
            if (IsOverButton (e)) {
                // The cast needs cell 0 to hold a boxed int, or it throws; deletion fires on mouse
                // down, not on release.
                var id = (int)DataGridView.Rows [e.RowIndex].Cells [0].Value;
                DTInject.Kernel.Get<ActivityController> ().DeleteImportInfo (id);
            }

            base.OnMouseDown (e);
        }

        /// <summary>
        /// Places the image at its natural size just below the title rectangle, with its right edge
        /// 4 pixels in from the rectangle's right edge. For the 30x60 cell above and a
        /// 16-pixel-wide image: X = 25 - 16 - 4 = 5, Y = 30.
        /// </summary>
        private Rectangle GetButtonRect (Rectangle cellBounds)
        {
            Rectangle textBounds = GetTextRect (cellBounds);
            return new Rectangle {
                X = textBounds.Right - cancelImage.Width - 4,
                Y = textBounds.Bottom,
                Width = cancelImage.Width,
                Height = cancelImage.Height
            };
        }

        /// <summary>
        /// Covers only the top half of the inset area; the progress, detail and button rows are
        /// laid out below it.
        /// </summary>
        private static Rectangle GetTextRect (Rectangle cellBounds)
        {
            int h = cellBounds.Height - (pad * 2);
            int w = cellBounds.Width - (pad * 2);
            int halfheight = h / 2;
            return new Rectangle (cellBounds.Left + pad, cellBounds.Top + pad, w, halfheight);
        }

        protected override void Paint (Graphics graphics,
            Rectangle clipBounds, Rectangle cellBounds, int rowIndex,
            DataGridViewElementStates cellState, object value,
            object formattedValue, string errorText,
            DataGridViewCellStyle cellStyle,
            DataGridViewAdvancedBorderStyle advancedBorderStyle,
            DataGridViewPaintParts paintParts)
        {
            // Saved here and restored at the end, so the hint does not affect other painting on
            // the same Graphics.
            TextRenderingHint prevHint = graphics.TextRenderingHint;
            graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;

            if ((paintParts & DataGridViewPaintParts.Background) == DataGridViewPaintParts.Background) {
                // Even rows get the tint and odd rows white, which gives alternating stripes.
                var fillColor = rowIndex % 2 == 0 ? alternateBackground : Color.White;
                using (var background = new SolidBrush (fillColor)) {
                    graphics.FillRectangle (background, cellBounds);
                }
            }

            // These casts need cells 1 and 3 to hold strings (or null) and cell 2 a boxed int.
            var title = (string)this.DataGridView.Rows [rowIndex].Cells [1].Value;
            var status = (int)this.DataGridView.Rows [rowIndex].Cells [2].Value;
            var detail = (string)this.DataGridView.Rows [rowIndex].Cells [3].Value;
            Rectangle bounds = GetTextRect (cellBounds);
            // This is a quarter of the inset height; the progress bar and detail line each take
            // this much.
            int halfheight = bounds.Height / 2;
            int width = bounds.Width;

            CommonItemsPaint.DrawButtonText (graphics,
            bounds, cellStyle.Font, cellStyle.ForeColor,
            Color.Empty,
                title, TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);

            // Values from 1 to 99 are treated as a percentage in progress. The bar is narrowed by
            // the image width plus 12 so it does not run under the cancel image.
            if ((status > 0) && (status < 100)) {
                var progressbarBounds = new Rectangle (bounds.Left + 4, bounds.Bottom, width - 12 - cancelImage.Width, halfheight);
                ProgressBarDrawing.PaintCapsuleWithFill (graphics, progressbarBounds, 1, status, fillStartColor, fillEndColor);

                using (Font buttonLowerTextFont = new Font (cellStyle.Font.FontFamily.Name, 7.5f, GraphicsUnit.Point)) {
                    var detailTextBounds = new Rectangle (bounds.Left, progressbarBounds.Bottom, width, halfheight);
                    CommonItemsPaint.DrawButtonText (graphics,
                        detailTextBounds, buttonLowerTextFont, cellStyle.ForeColor,
                        Color.Empty,
                        detail, TextFormatFlags.EndEllipsis);
                }
            } else {
                var detailTextBounds = new Rectangle (bounds.Left, bounds.Bottom, width, bounds.Height);

                // Outside the 1 to 99 range, the stored detail text is replaced by a status
                // message from resources.
                if (status < 0) {
                    detail = Desktop.Forms.Properties.Resources.DownloadFailed;
                } else if (status == 0) {
                    detail = Desktop.Forms.Properties.Resources.DownloadPending;
                } else if (status >= 100) {
                    detail = Desktop.Forms.Properties.Resources.DownloadCompleted;
                } else {
                    detail = string.Empty;
                }

                using (Font boldFont = new Font (cellStyle.Font, FontStyle.Bold)) {
                    CommonItemsPaint.DrawButtonText (graphics,
                        detailTextBounds, boldFont, cellStyle.ForeColor,
                        Color.Empty,
                        detail, TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
                }
            }

            // Drawn last so it sits on top of the text, and placed at the same rectangle that
            // IsOverButton tests.
            graphics.DrawImage (cancelImage, GetButtonRect (cellBounds));

            graphics.TextRenderingHint = prevHint;
        }

        public override Type FormattedValueType {
            get {
                return typeof (string);
            }
        }
    }
}
