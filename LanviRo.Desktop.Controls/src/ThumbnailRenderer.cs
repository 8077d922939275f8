/*
 * Lays out and paints one tile of an owner-drawn ListView: a thumbnail centred in the item bounds,
 * a selection highlight or a frame and shadow, a status icon at the thumbnail's top-right corner,
 * and a caption. Draw is the single entry point. It first runs SetThumbnailBasicInfo, which stores
 * the current item, thumbnail size, position and thumbnailRectangle in fields. Every later drawing
 * step, including the abstract DrawMediaItemStatusIcon and DrawItemText overrides, reads those
 * fields. Because that state is overwritten per call, a renderer draws one item at a time. Pens
 * and the shadow image belong to each instance, while the four status icons are static and shared
 * by all renderers.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Solbenex.Components.Common;
using LanviRo.Desktop.Controls.Properties;

namespace LanviRo.Desktop.Controls
{
    public abstract class ThumbnailRenderer : Solbenex.Components.Common.DisposableBase
    {
        #region Constants

        // Rounded corner rectangle highlight.
        private const int roundedCornerRadius = 6;

        // Outer media frame.
        private const int shadowRectangleHeight = 7;
        /// <summary>
        /// The frame lines sit 3 and 2 pixels outside the thumbnail, so the middle line is the
        /// outermost one.
        /// </summary>
        private const int middleOuterRectangleHorizontalPadding = 3;
        private const int middleOuterRectangleVerticalPadding = 3;
        private const int outerRectangleHorizontalPadding = 2;
        private const int outerRectangleVerticalPadding = 2;

        // Item text.
        protected const int textHeight = 15;

        // Status icon.
        protected const int iconWidth = 16;
        protected const int iconHeight = 16;

        #endregion

        #region Fields

        // Size of the thumbnail.
        protected int thumbnailTopMargin = 7;
        /// <summary>
        /// The selection highlight extends 6 pixels beyond the thumbnail on every side.
        /// </summary>
        private int roundedCornerRectangleHorizontalPadding = 6;
        private int roundedCornerRectangleVerticalPadding = 6;

        // Color of the rounded rectangle behind a selected element (highlight).
        private readonly Color roundedCornerRectangleStartColor = Color.FromArgb(75, 192, 255);
        private readonly Color roundedCornerRectangleEndColor = Color.FromArgb(51, 120, 171);

        // Whether the item is drawn in a film strip.
        private bool isFilmStrip = false;
        /// <summary>
        /// Thumbnail geometry, recomputed by SetThumbnailBasicInfo on each Draw and read by
        /// subclasses.
        /// </summary>
        protected int thumbnailHeight;
        protected int thumbnailWidth;
        protected int thumbnailYPosition;
        protected int thumbnailXPosition;
        protected int thumbnailPaddingHorizontal;
        protected int thumbnailPaddingVertical;
        // This is the Media item being worked on.
        protected MediaListViewItem currentMediaItem;
        // Bounds of the thumbnail as actually drawn.
        internal Rectangle thumbnailRectangle;
        // This is the size of an individual tile in the listview.
        private Size tileSize;

        // Shadow image at the bottom of item.
        private Image shadowImage;
        // Pen to color the rounded corner rectangle.
        private Pen roundRectPen;
        // First media frame pen color (middle outer).
        private Pen middleOuterPen;
        // Rectangle highlight on the thumbnail.
        private Pen focusPen;
        // Second media frame pen color (outer).
        private Pen outerPen;

        //Hide the progress icon and the FadeThumbnail highlight, e.g. if playing a Video.
        bool fadeThumbnail = false;
        // Control flag - user can disable this to not show the 'transfer completed' icon
        // over an item in listview.
        protected bool showDownloadedIcon = false;
        /// <summary>
        /// When set, Draw skips DrawMediaItemStatusIcon entirely.
        /// </summary>
        bool hideProgressIcon = false;

        // Status icons, loaded on first use.
        private static DisposableItem<Image> uploadingIcon;
        /// <summary>
        /// Created on first use by the static properties below. They are not among the resources
        /// this class's Dispose releases.
        /// </summary>
        private static DisposableItem<Image> downloadingIcon;
        private static DisposableItem<Image> completedIcon;
        private static DisposableItem<Image> errorIcon;
        #endregion

        #region Constructor

        /// <summary>
        /// Internal, so only types in this assembly can derive. The pens created here are disposed
        /// in Dispose(bool).
        /// </summary>
        internal ThumbnailRenderer()
        {
            // Initialize
            shadowImage = Resources.Shadow;

            // Settings for the colored rounded corner rectangle and whitish
            // rectangle that is behind the media frames.
            roundRectPen = new Pen(Color.FromArgb(75, 192, 255));
            middleOuterPen = new Pen(Color.FromArgb(223, 223, 223));

            // Focus pen.
            focusPen = new Pen(Color.DimGray, 2);

            outerPen = new Pen(Color.White);
        }

        #endregion

        #region Public Methods

        public static bool IsMouseOverButton(MediaListViewItem item, Point mousePt)
        {
            return ThumbnailButton.IsMouseOverButton(item, mousePt);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Setting this also sets showDownloadedIcon to the same value, so one flag drives both the
        /// uploaded wash and the downloaded icon in subclasses.
        /// </summary>
        public bool FadeThumbnail
        {
            get { return fadeThumbnail; }
            set
            {
                fadeThumbnail = value;
                showDownloadedIcon = value;
            }
        }

        public bool HideProgressIcon
        {
            get { return hideProgressIcon; }
            set { hideProgressIcon = value; }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Film strip mode and tile size are stored first because SetThumbnailBasicInfo reads both.
        /// After layout come the backgrounds, then the thumbnail over them, then the icon and text
        /// last so nothing covers them.
        /// </summary>
        public void Draw(DrawListViewItemEventArgs drawListViewItemEventArgs, MediaListViewItem mediaItemMouseOverButton, Size listViewIileSize, bool filmStrip)
        {
            isFilmStrip = filmStrip;
            tileSize = listViewIileSize;
            // Set thumbnail state info
            SetThumbnailBasicInfo(drawListViewItemEventArgs);

            // Draw the colored highlight behind selected items.
            if (drawListViewItemEventArgs.Item.Selected)
            {
                // Selected tiles get the rounded highlight instead of a frame and shadow, except
                // in film strip, where a frame is also drawn over the highlight. Unselected
                // film-strip tiles get a frame but no shadow.
                DrawRoundedCornerRectangle(drawListViewItemEventArgs);

                if (isFilmStrip)
                {
                    DrawOuterMediaFrame(drawListViewItemEventArgs);
                }
            }
            else
            {
                DrawOuterMediaFrame(drawListViewItemEventArgs);
                if (!isFilmStrip)
                    DrawShadow(drawListViewItemEventArgs);
            }

            DrawThumbnail(drawListViewItemEventArgs);

            if (!HideProgressIcon)
                DrawMediaItemStatusIcon(drawListViewItemEventArgs, mediaItemMouseOverButton);

            DrawItemText(drawListViewItemEventArgs);
        }

        #endregion

        #region Private methods

        private void SetThumbnailBasicInfo(DrawListViewItemEventArgs drawListViewItemEventArgs)
        {
            // Get info about the current Media item being rendered (i.e. Id and size of
            // thumbnail).
            currentMediaItem = (MediaListViewItem)drawListViewItemEventArgs.Item;
            // Podcasts and audiobooks reserve textHeight + 5 = 20 pixels for their caption, so
            // thumbnail and title are centred together.
            int titleHeight = 0;
            if (currentMediaItem.Media.Type == MediaType.Podcast || currentMediaItem.Media.Type == MediaType.Audiobook)
                titleHeight = textHeight + 5;

            // Get the dimensions of the thumbnail.
            if (currentMediaItem.Thumbnail != null)
            {
                // The drawn size comes from the image size and the tile size via
                // ConvertToNewDimension. Without a thumbnail, the default image's size is used, so
                // empty tiles keep the same footprint.
                Size size
                    = CommonFunctions.ConvertToNewDimension(
                        currentMediaItem.Thumbnail.Size,
                        tileSize);

                thumbnailHeight = size.Height;
                thumbnailWidth = size.Width;
            }
            else
            {
                using (Image mediaDefaultImage = Resources.default_image)
                {
                    Size size
                        = CommonFunctions.ConvertToNewDimension(
                            mediaDefaultImage.Size,
                            tileSize);

                    thumbnailHeight = size.Height;
                    thumbnailWidth = size.Width;
                }
            }

            // Get the point that represents the top/left corner of the
            // thumbnail and its padding.
            thumbnailPaddingHorizontal = (drawListViewItemEventArgs.Bounds.Width - thumbnailWidth) / 2;

            // For example, bounds of 160 by 150, a 100 by 100 thumbnail and a podcast title give
            // horizontal padding (160 - 100) / 2 = 30 and vertical padding (150 - 120) / 2 = 15.
            // With the default top margin of 7, the thumbnail starts 22 pixels below the bounds
            // top. Odd differences round toward zero.
            thumbnailPaddingVertical = (drawListViewItemEventArgs.Bounds.Height - (thumbnailHeight + titleHeight)) / 2;

            // For film strip, the ListView is stretched vertically to the desired dimensions of
            // the item and so the top/left point of the thumbnail is calculated differently.
            if (isFilmStrip)
            {
                // Film strip fixes the top padding at 12 and sets thumbnailTopMargin to 0 on the
                // instance. Later non-film-strip draws by the same renderer also keep a zero top
                // margin.
                thumbnailPaddingVertical = 12;
                thumbnailTopMargin = 0;
            }

            thumbnailYPosition = drawListViewItemEventArgs.Bounds.Y + thumbnailPaddingVertical + thumbnailTopMargin;
            thumbnailXPosition = drawListViewItemEventArgs.Bounds.X + thumbnailPaddingHorizontal;

            // Create the rectangle that indicates the boundary of the thumbnail.
            thumbnailRectangle = new Rectangle(thumbnailXPosition, thumbnailYPosition, thumbnailWidth, thumbnailHeight);

            // Set the thumbnail rectangle for this Media item.  The ListView
            // item's bounds and the thumbnail's rectangle is required when checking
            // whether the user has clicked on a carousel hit button.
            currentMediaItem.ThumbnailRectangle = thumbnailRectangle;
        }

        /// <summary>
        /// The shadow starts 2 pixels below the thumbnail bottom (7 - 5), is one pixel wider than
        /// the thumbnail and is 7 pixels tall, with the shadow image stretched to fit.
        /// </summary>
        private void DrawShadow(DrawListViewItemEventArgs drawListViewItemEventArgs)
        {
            // So long as thumbnailWidth can be large, take that into account.
            Rectangle drawShadowRectangle = new Rectangle(
                                    drawListViewItemEventArgs.Bounds.X + thumbnailPaddingHorizontal,
                                    thumbnailYPosition + thumbnailHeight + shadowRectangleHeight - 5,
                                    thumbnailWidth + 1,
                                    shadowRectangleHeight);
            drawListViewItemEventArgs.Graphics.DrawImage(shadowImage, drawShadowRectangle);
        }

        private void DrawThumbnail(DrawListViewItemEventArgs drawListViewItemEventArgs)
        {
            // Tiles without a thumbnail draw no image, though their layout still uses the default
            // image size.
            if (currentMediaItem.Thumbnail != null)
                currentMediaItem.Thumbnail.Draw(drawListViewItemEventArgs.Graphics, thumbnailRectangle);
        }

        private void DrawRoundedCornerRectangle(DrawListViewItemEventArgs drawListViewItemEventArgs)
        {
            Rectangle rect;
            // Film strip shifts the highlight one pixel further left. The size is the same in both
            // modes; a 100 by 100 thumbnail gets a 112 by 112 highlight.
            if (!isFilmStrip)
            {
                rect = new Rectangle(
                    drawListViewItemEventArgs.Bounds.X + thumbnailPaddingHorizontal - roundedCornerRectangleHorizontalPadding,
                    thumbnailYPosition - roundedCornerRectangleVerticalPadding,
                    thumbnailWidth + (roundedCornerRectangleHorizontalPadding * 2),
                    thumbnailHeight + (roundedCornerRectangleVerticalPadding * 2));
            }
            else
            {
                rect = new Rectangle(
                    drawListViewItemEventArgs.Bounds.X + thumbnailPaddingHorizontal - roundedCornerRectangleHorizontalPadding - 1,
                    thumbnailYPosition - roundedCornerRectangleVerticalPadding,
                    thumbnailWidth + (roundedCornerRectangleHorizontalPadding * 2),
                    thumbnailHeight + (roundedCornerRectangleVerticalPadding * 2));
            }

            // Receives the outline pen, corner radius 6 and the start and end highlight colours.
            ExtendedGraphics.RoundRect(drawListViewItemEventArgs.Graphics,
                roundRectPen,
                rect,
                roundedCornerRadius,
                roundedCornerRectangleStartColor,
                roundedCornerRectangleEndColor);
        }

        private void DrawOuterMediaFrame(DrawListViewItemEventArgs drawListViewItemEventArgs)
        {
            if (isFilmStrip)
            {
                // Film strip recolours the instance's pens, and later non-film-strip frames from
                // this renderer keep these colours.
                outerPen.Color = Color.FromArgb(205, 205, 205);
                middleOuterPen.Color = Color.FromArgb(134, 134, 134);
            }

            // Sizes are reduced by 1 and 2 because DrawRectangle covers width + 1 pixels. A
            // 100-wide thumbnail gives a middle frame from X - 3 spanning 105 and an outer frame
            // from X - 2 spanning 102.
            Rectangle middleOuterRectangle = new Rectangle(
                drawListViewItemEventArgs.Bounds.X + thumbnailPaddingHorizontal - middleOuterRectangleHorizontalPadding,
                thumbnailYPosition - middleOuterRectangleVerticalPadding,
                thumbnailWidth - 1 + (middleOuterRectangleHorizontalPadding * 2),
                thumbnailHeight - 1 + (middleOuterRectangleVerticalPadding * 2));

            Rectangle outerRectangle = new Rectangle(
                drawListViewItemEventArgs.Bounds.X + thumbnailPaddingHorizontal - outerRectangleHorizontalPadding,
                thumbnailYPosition - outerRectangleVerticalPadding,
                thumbnailWidth - 2 + (outerRectangleHorizontalPadding * 2),
                thumbnailHeight - 2 + (outerRectangleVerticalPadding * 2));

            drawListViewItemEventArgs.Graphics.DrawRectangle(middleOuterPen, middleOuterRectangle);
            drawListViewItemEventArgs.Graphics.DrawRectangle(outerPen, outerRectangle);
        }

        /// <summary>
        /// A full-size FocusScales spreads the centre colour over the whole path built from
        /// thumbnailRectangle, giving an even translucent near-white wash.
        /// </summary>
        protected virtual void DrawHighlight(DrawListViewItemEventArgs drawListViewItemEventArgs)
        {
            using (GraphicsPath path = ExtendedGraphics.RoundRect(thumbnailRectangle, 0f))
            {
                using (PathGradientBrush brush = new PathGradientBrush(path))
                {
                    brush.CenterColor = Color.FromArgb(180, 240, 240, 240);
                    brush.FocusScales = new PointF(1.0f, 1.0f);
                    drawListViewItemEventArgs.Graphics.FillPath(brush, path);
                }
            }
        }

        /// <summary>
        /// Can be overriden by derived class
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The pens and shadow image are released only on managed disposal. Each one is nulled
            // so a second call skips it.
            if (disposing)
            {
                if (this.shadowImage != null)
                {
                    this.shadowImage.Dispose();
                    this.shadowImage = null;
                }

                if (this.roundRectPen != null)
                {
                    this.roundRectPen.Dispose();
                    this.roundRectPen = null;
                }

                if (this.middleOuterPen != null)
                {
                    this.middleOuterPen.Dispose();
                    this.middleOuterPen = null;
                }

                if (this.focusPen != null)
                {
                    this.focusPen.Dispose();
                    this.focusPen = null;
                }

                if (this.outerPen != null)
                {
                    this.outerPen.Dispose();
                    this.outerPen = null;
                }
            }
        }

        /// <summary>
        /// Called by Draw after layout unless HideProgressIcon is set; overrides can read
        /// currentMediaItem and GetStatusIconRectangle.
        /// </summary>
        protected abstract void DrawMediaItemStatusIcon(DrawListViewItemEventArgs drawListViewItemEventArgs, MediaListViewItem mediaItemMouseOverButton);

        /// <summary>
        /// Called last by Draw, after layout and every other drawing step.
        /// </summary>
        protected abstract void DrawItemText(DrawListViewItemEventArgs drawListViewItemEventArgs);

        public static DisposableItem<Image> UploadingIcon
        {
            get
            {
                // Built from the resource image on first access, then reused by every renderer.
                if (uploadingIcon == null)
                {
                    uploadingIcon = new DisposableItem<Image>(Resources.UploadingIcon);
                }
                return ThumbnailRenderer.uploadingIcon;
            }
        }
        public static DisposableItem<Image> DownloadingIcon
        {
            get
            {
                if (downloadingIcon == null)
                {
                    downloadingIcon = new DisposableItem<Image>(Resources.DownloadingIcon);
                }
                return ThumbnailRenderer.downloadingIcon;
            }
        }
        public static DisposableItem<Image> CompletedIcon
        {
            get
            {
                if (completedIcon == null)
                {
                    completedIcon = new DisposableItem<Image>(Resources.DownloadedIcon);
                }
                return ThumbnailRenderer.completedIcon;
            }
        }

        public static DisposableItem<Image> ErrorIcon
        {
            get
            {
                if (errorIcon == null)
                {
                    errorIcon = new DisposableItem<Image>(Resources.ErrorIcon);
                }
                return ThumbnailRenderer.errorIcon;
            }
        }

        /// <summary>
        /// The 16 by 16 square is centred on the thumbnail's top-right corner and overhangs it by
        /// half. A thumbnail at (20, 30) that is 100 wide gives (112, 22, 16, 16).
        /// </summary>
        protected virtual Rectangle GetStatusIconRectangle()
        {
            Point iconPoint = new Point(
                        thumbnailXPosition + thumbnailWidth - iconWidth / 2,
                        thumbnailYPosition - iconHeight / 2);

            Rectangle statusIconRect = new Rectangle(iconPoint.X, iconPoint.Y, iconWidth, iconHeight);
            return statusIconRect;
        }
        #endregion
    }
}
