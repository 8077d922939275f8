/*
 * Draws the status overlay and caption for a media tile on top of the frame, thumbnail and layout
 * that the ThumbnailRenderer base computes in Draw. The base calls these two overrides after it
 * has filled currentMediaItem, thumbnailRectangle and the thumbnail position, so they read those
 * fields instead of recomputing them. For podcast media with EnableDownload set, a download/cancel
 * button and a progress pie replace the plain icons. Other media get fixed upload, download,
 * completed or error icons.
 */
using System;
using Solbenex.Components.Common;
using System.Windows.Forms;
using Solbenex.Repository;
using System.Drawing;
using LanviRo.Desktop.Controls.Properties;

namespace LanviRo.Desktop.Controls
{
    public class MediaThumbnailRenderer : ThumbnailRenderer
    {
        #region fields
        private Pie pie;
        private readonly ThumbnailButton button;

        /// <summary>
        /// When false, podcasts get the plain downloading icon in pending and downloading states.
        /// They get no button when in the cloud only or failed.
        /// </summary>
        public bool EnableDownload { get; set; }
        #endregion
        public MediaThumbnailRenderer()
        {
            pie = new Pie(System.Drawing.Color.DarkGreen);
            button = new ThumbnailButton(this, Resources.Download, Resources.Cancel);

        }

        protected override void DrawMediaItemStatusIcon(DrawListViewItemEventArgs drawListViewItemEventArgs, MediaListViewItem mediaItemMouseOverButton)
        {
            Graphics graphics = drawListViewItemEventArgs.Graphics;
            Rectangle statusIconRectangle = GetStatusIconRectangle();
            // The button is drawn as hovered only when the hovered item is this same media,
            // compared by Id. A null argument means no item is hovered.
            bool mouseOverButton = mediaItemMouseOverButton != null && currentMediaItem.Media.Id == mediaItemMouseOverButton.Media.Id;

            switch (currentMediaItem.Media.Status)
            {
                case MediaStatus.InCloudOnly:
                    if (currentMediaItem.Media is IPodcastMedia && EnableDownload)
                    {
                        button.Draw(graphics, false, mouseOverButton);
                    }
                    break;
                // For podcasts with downloads enabled, the second argument to button.Draw is true
                // in the pending and downloading states and false in the cloud-only and failed
                // states.
                case MediaStatus.PendingDownload:
                    if (currentMediaItem.Media is IPodcastMedia && EnableDownload)
                    {
                        button.Draw(graphics, true, mouseOverButton);
                    }
                    else
                        graphics.DrawImage(ThumbnailRenderer.DownloadingIcon.Item, statusIconRectangle);
                    break;
                case MediaStatus.Downloading:
                    if (currentMediaItem.Media is IPodcastMedia && EnableDownload)
                    {
                        button.Draw(graphics, true, mouseOverButton);
                        // The pie is drawn over the status icon square, after the button, and is
                        // filled by DownloadPercentage.
                        pie.Draw(graphics, currentMediaItem.Media.DownloadPercentage, statusIconRectangle);
                    }
                    else
                        graphics.DrawImage(ThumbnailRenderer.DownloadingIcon.Item, statusIconRectangle);
                    break;
                case MediaStatus.Uploading:
                case MediaStatus.PendingUpload:
                    graphics.DrawImage(ThumbnailRenderer.UploadingIcon.Item, statusIconRectangle);
                    break;
                case MediaStatus.Uploaded:
                    // Uploaded items get the completed icon only while FadeThumbnail is set. They
                    // also get the translucent wash from DrawHighlight over the thumbnail.
                    if (FadeThumbnail)
                    {
                        DrawHighlight(drawListViewItemEventArgs);
                        graphics.DrawImage(ThumbnailRenderer.CompletedIcon.Item, statusIconRectangle);
                    }
                    break;
                case MediaStatus.Downloaded:
                    if (showDownloadedIcon)
                    {
                        graphics.DrawImage(ThumbnailRenderer.CompletedIcon.Item, statusIconRectangle);
                    }
                    break;
                case MediaStatus.Failed:
                    if (currentMediaItem.Media is IPodcastMedia && EnableDownload)
                    {
                        button.Draw(graphics, false, mouseOverButton);
                    }
                    // Failed podcasts get both the button and the error icon, with the icon drawn
                    // last so it sits on top.
                    graphics.DrawImage(ThumbnailRenderer.ErrorIcon.Item, statusIconRectangle);
                    break;
                // None counts as an error only for non-podcast media; states not listed here draw
                // nothing.
                case MediaStatus.None:
                    if (!(currentMediaItem.Media is IPodcastMedia))
                    {
                        graphics.DrawImage(ThumbnailRenderer.ErrorIcon.Item, statusIconRectangle);
                    }
                    break;
            }
        }
        protected override void DrawItemText(DrawListViewItemEventArgs drawListViewItemEventArgs)
        {
            // Only podcasts and audiobooks get a caption. This matches the 20 pixels the base
            // reserves for these two types when centring the thumbnail vertically.
            if (currentMediaItem.Media.Type == MediaType.Podcast || currentMediaItem.Media.Type == MediaType.Audiobook)
            {
                // The caption box starts 10 pixels below the thumbnail, is textHeight (15) tall
                // and is as wide as the thumbnail. Longer titles end in an ellipsis.
                Rectangle itemTextRectangle = new Rectangle(
                    thumbnailRectangle.X,
                    thumbnailRectangle.Bottom + 10,
                    thumbnailRectangle.Width,
                    textHeight);
                TextRenderer.DrawText(
                    drawListViewItemEventArgs.Graphics,
                    currentMediaItem.Media.Title,
                    currentMediaItem.Font,
                    itemTextRectangle,
                    Color.Black,
                    TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // The base releases its pens and shadow image first. The pie is then released and
            // cleared, so a second call skips it.
            base.Dispose(disposing);
            if (disposing)
            {
                if (pie != null)
                {
                    pie.Dispose();
                    pie = null;
                }
            }
        }
    }
}
