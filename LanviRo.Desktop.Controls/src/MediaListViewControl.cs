using System.Drawing;
using System.Security.Permissions;
using System.Windows.Forms;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// The library's media list. In the details view it draws its rows itself, with the playback
    /// badge of the playing item in front of the first column; in the tile views each item is drawn
    /// by the ThumbnailRenderer. Rows can be reordered by the user (UserReorderableListView).
    /// </summary>
    public class MediaListView : UserReorderableListView
    {
        private const int BadgeSize = 12;
        private const int BadgeMargin = 2;
        private const int WM_MOUSEMOVE = 0x0200;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_LBUTTONUP = 0x0202;

        public MediaListView()
        {
            OwnerDraw = true;
            FullRowSelect = true;
            View = View.Details;
        }

        /// <summary>
        /// Draws the items in the tile views; null draws them the default way.
        /// </summary>
        public ThumbnailRenderer ThumbnailRenderer { get; set; }

        /// <summary>
        /// The item whose download button is under the mouse, passed on to the renderer.
        /// </summary>
        public MediaListViewItem MediaItemMouseOverButton { get; set; }

        /// <summary>
        /// Sees the left mouse button and mouse moves before the list does; a hook that handles a
        /// message keeps it from the list (the rating column's star editing).
        /// </summary>
        public IMouseHook MouseHook { get; set; }

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref Message m)
        {
            if (MouseHook != null)
            {
                bool handled = false;
                switch (m.Msg)
                {
                    case WM_LBUTTONDOWN:
                        handled = MouseHook.MouseDownHook(m);
                        break;
                    case WM_LBUTTONUP:
                        handled = MouseHook.MouseUpHook(m);
                        break;
                    case WM_MOUSEMOVE:
                        handled = MouseHook.MouseMoveHook(m);
                        break;
                }
                if (handled)
                    return;
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// How far the details view is scrolled to the right, in pixels: the rows start that far
        /// left of the client area.
        /// </summary>
        public int HorizontalScrollPosition
        {
            get
            {
                if (View != View.Details || Items.Count == 0 || VirtualMode)
                    return 0;
                return -GetItemRect(TopItem != null ? TopItem.Index : 0, ItemBoundsPortion.Entire).X;
            }
        }

        /// <summary>
        /// Bounds of a column header in unscrolled coordinates: the columns are laid out side by
        /// side in their display order from x = 0.
        /// </summary>
        public Rectangle GetHeaderItemRect(int columnIndex)
        {
            ColumnHeader header = Columns[columnIndex];
            int left = 0;
            foreach (ColumnHeader column in Columns)
            {
                if (column.DisplayIndex < header.DisplayIndex)
                    left += column.Width;
            }
            return new Rectangle(left, 0, header.Width, HeaderHeight);
        }

        private int HeaderHeight
        {
            get { return Font.Height + 8; }
        }

        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawColumnHeader(e);
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            // The details view is drawn cell by cell in OnDrawSubItem.
            if (View != View.Details)
            {
                var item = e.Item as MediaListViewItem;
                if (ThumbnailRenderer != null && item != null && item.Media != null)
                {
                    // The item shows its media's default picture until the thumbnail made in the
                    // background replaces it.
                    if (item.Thumbnail == null)
                        item.Thumbnail = item.Media.GetThumbnail((thumbnail, media) => BeginInvoke((MethodInvoker)delegate
                        {
                            if (item.Thumbnail != null)
                                item.Thumbnail.Dispose();
                            item.Thumbnail = thumbnail;
                            Invalidate();
                        }));
                    ThumbnailRenderer.Draw(e, MediaItemMouseOverButton, TileSize, false);
                }
                else
                    e.DrawDefault = true;
            }
            base.OnDrawItem(e);
        }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            Rectangle bounds = e.Bounds;
            bool selected = e.Item.Selected;
            using (var background = new SolidBrush(selected ? SystemColors.Highlight : e.Item.BackColor))
            {
                e.Graphics.FillRectangle(background, bounds);
            }

            var mediaItem = e.Item as MediaListViewItem;
            if (e.ColumnIndex == 0 && mediaItem != null && mediaItem.PlaybackBadge != PlaybackBadge.Stopped)
            {
                var badgeRect = new Rectangle(bounds.Left + BadgeMargin, bounds.Top + (bounds.Height - BadgeSize) / 2, BadgeSize, BadgeSize);
                DrawPlaybackBadge(e.Graphics, badgeRect, mediaItem.PlaybackBadge);
                bounds.X += BadgeSize + 2 * BadgeMargin;
                bounds.Width -= BadgeSize + 2 * BadgeMargin;
            }

            TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine;
            if (e.Header != null && e.Header.TextAlign == HorizontalAlignment.Right)
                flags |= TextFormatFlags.Right;
            string text = e.SubItem != null ? e.SubItem.Text : e.Item.Text;
            TextRenderer.DrawText(e.Graphics, text, e.Item.Font, bounds,
                selected ? SystemColors.HighlightText : e.Item.ForeColor, flags);
            base.OnDrawSubItem(e);
        }

        /// <summary>
        /// The playing item shows a play triangle, the paused one two pause bars.
        /// </summary>
        private static void DrawPlaybackBadge(Graphics graphics, Rectangle rect, PlaybackBadge badge)
        {
            using (var path = badge == PlaybackBadge.Playing ? AudioPlaybackUtil.GetPlayButtonPath() : AudioPlaybackUtil.GetPauseButtonPath())
            {
                RectangleF pathBounds = path.GetBounds();
                float scale = rect.Height / (pathBounds.Bottom + 1);
                using (var matrix = new System.Drawing.Drawing2D.Matrix())
                {
                    matrix.Translate(rect.Left, rect.Top);
                    matrix.Scale(scale, scale);
                    path.Transform(matrix);
                }
                using (var brush = new SolidBrush(Color.FromArgb(51, 120, 171)))
                {
                    graphics.FillPath(brush, path);
                }
            }
        }
    }
}
