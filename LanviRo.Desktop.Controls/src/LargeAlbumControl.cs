/*
 * Builds the head of an album page in code: a 150-pixel square artwork at the left, with title,
 * artist, details and a purchase control stacked 20 pixels to its right. SetAlbum fills in the
 * text, resets the artwork to the default album picture and configures the purchase control, and
 * SetImage later replaces the artwork. Both events carry the album given to SetAlbum and are never
 * raised before SetAlbum has been called.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LanviRo.Desktop.Controls.Properties;
using LanviRo.Infrastructure.Themes;
using Solbenex.Components.Common;
using Solbenex.Repository;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// The head of an album page: the artwork, title, artist, label and release date, and the
    /// album's buy button. Clicking the artwork raises AlbumArtClick, buying raises BuyAlbum.
    /// </summary>
    public class LargeAlbumControl : UserControl
    {
        private const int ArtSize = 150;

        private readonly FadeImagePanel albumArt;
        private readonly Label title;
        private readonly Label artist;
        private readonly Label details;
        private readonly PurchaseControl purchaseControl;
        /// <summary>
        /// Null until SetAlbum; the click handlers check it.
        /// </summary>
        private ThemeManager.Album album;

        public event EventHandler<AlbumEventArgs> AlbumArtClick = delegate { };
        public event EventHandler<AlbumEventArgs> BuyAlbum = delegate { };

        public LargeAlbumControl()
        {
            DoubleBuffered = true;

            albumArt = new FadeImagePanel
            {
                Location = new Point(0, 0),
                Size = new Size(ArtSize, ArtSize),
                FadeTime = 0.25F,
                Cursor = Cursors.Hand,
                Name = "albumArt"
            };
            // Clicks on the artwork go through OnAlbumArtClick, which adds the album to the event.
            albumArt.Click += OnAlbumArtClick;

            title = new Label
            {
                AutoEllipsis = true,
                Font = new Font("Microsoft Sans Serif", 14F, FontStyle.Bold, GraphicsUnit.Point, 0),
                Location = new Point(ArtSize + 20, 0),
                Size = new Size(500, 26),
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                Name = "title"
            };
            artist = new Label
            {
                AutoEllipsis = true,
                Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Regular, GraphicsUnit.Point, 0),
                Location = new Point(ArtSize + 20, 30),
                Size = new Size(500, 20),
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                Name = "artist"
            };
            details = new Label
            {
                AutoEllipsis = true,
                ForeColor = Color.FromArgb(94, 94, 94),
                Location = new Point(ArtSize + 20, 54),
                Size = new Size(500, 40),
                Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
                Name = "details"
            };
            purchaseControl = new PurchaseControl
            {
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                AvailableTextAlign = ContentAlignment.MiddleLeft,
                BackColor = Color.Transparent,
                Location = new Point(ArtSize + 20, 100),
                Name = "purchaseControl"
            };
            purchaseControl.Purchase += OnPurchase;

            Controls.Add(albumArt);
            Controls.Add(title);
            Controls.Add(artist);
            Controls.Add(details);
            Controls.Add(purchaseControl);
        }

        /// <summary>
        /// Shows the album and sets up its buy button; the artwork shows the default album picture
        /// until SetImage.
        /// </summary>
        public void SetAlbum(ThemeManager.Album album)
        {
            this.album = album;
            title.Text = album.Title;
            artist.Text = album.Creator;
            // The label line is included only when the album has a label; the release date always
            // appears, in the long format.
            details.Text = string.IsNullOrEmpty(album.Label)
                ? album.ReleaseDate.ToString(Resources.AvailableDateFormatLong)
                : album.Label + Environment.NewLine + album.ReleaseDate.ToString(Resources.AvailableDateFormatLong);

            // The artwork returns to the default picture on every call, so the previous album's
            // image is not shown while the new one loads.
            albumArt.Thumbnail = Thumbnailer.Instance.GetDefaultForMedia(MediaType.Album);

            // The purchase control is reset before being set up, so nothing from the previous
            // album remains.
            purchaseControl.InitDisplay();
            // The buy button is available only when the album is both released and for sale.
            purchaseControl.IsAvailable = album.IsReleased && album.CanPurchase;
            if (!album.IsReleased)
            {
                // An unreleased album shows its release date, in the short format for explicit
                // albums and the long format otherwise.
                string format = album.IsExplicit ? Resources.AvailableDateFormatShort : Resources.AvailableDateFormatLong;
                purchaseControl.AvailableText = string.Format(Resources.AvailableDate, " ", album.ReleaseDate.ToString(format));
            }
            else if (!album.CanPurchase)
            {
                // A released album that cannot be bought is shown as temporarily unavailable.
                purchaseControl.AvailableText = string.Format(Resources.TemporarilyUnavailable, " ");
            }
            // The button text is set in every case, either free download or the album's price.
            purchaseControl.BuyButtonText = album.IsFree ? Resources.FreeDownload : string.Format(Resources.BuyFor, album.Price);
        }

        /// <summary>
        /// Shows the album's artwork; the control takes the image over.
        /// </summary>
        public void SetImage(Image image)
        {
            Thumbnail old = albumArt.Thumbnail;
            // The new thumbnail is in place before the old one is disposed, so the panel never
            // holds a disposed thumbnail.
            albumArt.Thumbnail = new Thumbnail(image);
            if (old != null)
                old.Dispose();
        }

        public void UpdateDisplay(AlbumPurchase purchase)
        {
            purchaseControl.UpdateDisplay(purchase);
        }

        private void OnAlbumArtClick(object sender, EventArgs e)
        {
            // Before SetAlbum there is no album to report, so the click is ignored.
            if (album != null)
                AlbumArtClick(this, new AlbumEventArgs(album));
        }

        private void OnPurchase(object sender, EventArgs e)
        {
            // Purchase clicks are ignored likewise until an album has been set.
            if (album != null)
                BuyAlbum(this, new AlbumEventArgs(album));
        }
    }
}
