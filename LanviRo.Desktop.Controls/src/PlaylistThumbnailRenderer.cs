using System.Windows.Forms;
using System.Drawing;
using Solbenex.Components.Common;
using Solbenex.Repository;
using System.Drawing.Drawing2D;
using System.Globalization;
using LanviRo.Desktop.Controls.Properties;
using System.Drawing.Text;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// Renderer for playlist tiles: a downloading icon, an unplayed-count badge, and a name with an
    /// episode count.
    /// </summary>
    public class PlaylistThumbnailRenderer : ThumbnailRenderer
    {
        #region Constants
        // Font to use for the notifier
        static Font notifierFont = new Font(new FontFamily("Arial"), 10.0f, FontStyle.Bold);
        // Text color for the unplayed episodes notifier (also used for drawing borders).
        static Color blackColor = Color.FromArgb(32, 32, 32);
        // Notifier brush.
        static Brush blackBrush = new SolidBrush(blackColor);
        // to color the notifier circle.
        static Color darkOrange = Color.FromArgb(255, 86, 0);


        #endregion

        /// <summary>
        /// A top margin of 0 keeps playlist thumbnails vertically centered in the tile.
        /// </summary>
        public PlaylistThumbnailRenderer()
        {
            this.thumbnailTopMargin = 0;
        }

        #region Protected Methods
        protected override void DrawMediaItemStatusIcon(DrawListViewItemEventArgs drawListViewItemEventArgs, MediaListViewItem mediaItemMouseOverButton)
        {
            Graphics graphics = drawListViewItemEventArgs.Graphics;

            // The current text and compositing settings are saved here and put back at the end,
            // because the Graphics object is shared by the ListView drawing.
            TextRenderingHint textRenderingHint = graphics.TextRenderingHint;
            CompositingQuality compositingQuality = graphics.CompositingQuality;

            graphics.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
            graphics.CompositingQuality = CompositingQuality.HighQuality;

            MediaListViewItem mlvi = (MediaListViewItem)drawListViewItemEventArgs.Item;
            IPlaylist playlist = mlvi.Media as IPlaylist;

            // The status icon.
            //
            // --------
            // |      |
            // |     -|---
            // --------   |  This bottom half of the status icon is off screen
            //    |       -  and is not visible.
            //    |
            Rectangle statusIconRectangle = GetStatusIconRectangle();

            // Add that, if appropriate.
            if (mlvi.Media.Status == MediaStatus.PendingDownload || mlvi.Media.Status == MediaStatus.Downloading)
            {
                {
                    graphics.DrawImage(ThumbnailRenderer.DownloadingIcon.Item, statusIconRectangle);
                }
            }

            // Unplayed episodes notifier.
            //
            // Add the notifier if episode count is not zero.
            int unplayedCount = playlist.UnplayedMediaCount;
            // When the count is zero or negative, no badge is drawn.
            if (unplayedCount > 0)
            {
                // The badge is 8 pixels larger than the status icon and moved down by the
                // thumbnail height, so it centers on the thumbnail's bottom-right corner.
                Rectangle notifierRectangle = new Rectangle(statusIconRectangle.X - 4, statusIconRectangle.Y - 4 + thumbnailHeight, statusIconRectangle.Width + 8, statusIconRectangle.Height + 8);

                // First fill in the notifier area.
                using (Brush notifierBrush = new LinearGradientBrush(notifierRectangle, Color.Yellow, darkOrange, LinearGradientMode.Vertical))
                {
                    graphics.FillEllipse(notifierBrush, notifierRectangle);

                    // Next outline the notifier circle.
                    using (Pen outerLine = new Pen(blackBrush, 2))
                    {
                        graphics.DrawEllipse(outerLine, notifierRectangle);
                    }

                    // Then draw the text.
                    StringFormat centeredFormat = new StringFormat();
                    centeredFormat.Alignment = StringAlignment.Center;
                    centeredFormat.LineAlignment = StringAlignment.Center;

                    // The count is drawn twice: first in a faint white one pixel lower, then in
                    // black, which gives a light embossed look.
                    using (Brush shadowBrush = new SolidBrush(Color.FromArgb(72, Color.White)))
                    {
                        graphics.DrawString(unplayedCount.ToString(), notifierFont, shadowBrush, new RectangleF(notifierRectangle.X, notifierRectangle.Y + 1, notifierRectangle.Width, notifierRectangle.Height), centeredFormat);
                    }

                    graphics.DrawString(unplayedCount.ToString(), notifierFont, blackBrush, notifierRectangle, centeredFormat);
                }
            }

            graphics.CompositingQuality = compositingQuality;
            graphics.TextRenderingHint = textRenderingHint;


        }
        /// <summary>
        /// The episode-count line sits directly under the name, in a rectangle of the same size.
        /// </summary>
        protected override void DrawItemText(DrawListViewItemEventArgs drawListViewItemEventArgs)
        {
            // Item text rectangle, below the thumbnail.
            Rectangle itemTextRectangle = new Rectangle(
                    thumbnailRectangle.X,
                    thumbnailRectangle.Bottom + 10,
                    thumbnailRectangle.Width,
                    textHeight);

            // Playlist name.
            //
            // Here is the bottom and top item text padding (thumbnailTextPadding) of which is 10px,
            // and the height of text (itemTextHeight) of which is 15.
            // -----
            // ||||| 1 --- top
            // |||||
            // ||||| 15 --- height
            // |||||
            // |||||
            // |||||
            // ||||| 10 --- top
            // -----    ^
            //          |
            //          |
            //          |
            // -----    |
            // |||||    |
            // |||||    |
            // |||||    |
            // |||||    |
            // ||||| 10
            // |||||
            // |||||
            // ||||| 15
            // |||||
            // ||||| 1
            // -----
            //
            // To add the 'number of episodes' show as well in the right position,
            // start by adding 1px to the item text height (that's where the 'number of episodes'
            // item text rect starts as well).
            MediaListViewItem itemData = (MediaListViewItem)drawListViewItemEventArgs.Item;
            IPlaylist playlist = itemData.Media as IPlaylist;
            TextRenderer.DrawText(
                    drawListViewItemEventArgs.Graphics,
                    playlist.Name,
                    currentMediaItem.Font,
                    itemTextRectangle,
                    blackColor,
                    TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter);

            // Add the 'number of episodes' to the item text.
            using (Font smallerFont = new Font(currentMediaItem.Font.FontFamily, currentMediaItem.Font.Size * 0.75f, FontStyle.Regular))
            {
                int mediaCount = playlist.Media.Count;

                string episodeCount;
                // A count of exactly one uses the singular text with no number formatted in; zero
                // and all larger counts use the plural format.
                if (mediaCount == 1)
                {
                    episodeCount = Resources.EpisodeCount;
                }
                else
                {
                    episodeCount = string.Format(CultureInfo.CurrentUICulture, Resources.EpisodesCount, mediaCount);
                }

                TextRenderer.DrawText(
                        drawListViewItemEventArgs.Graphics,
                        episodeCount,
                        smallerFont,
                        new Rectangle(itemTextRectangle.X, itemTextRectangle.Y + itemTextRectangle.Height, itemTextRectangle.Width, itemTextRectangle.Height),
                        Color.Gray,
                        TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter);
            }

        }

        /// <summary>
        /// The font and brush are static and shared by all playlist renderers, so disposing one
        /// renderer releases them for every instance.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (notifierFont != null)
            {
                notifierFont.Dispose();
                notifierFont = null;
            }
            if (blackBrush != null)
            {
                blackBrush.Dispose();
                blackBrush = null;
            }
        }

        #endregion

    }
}
