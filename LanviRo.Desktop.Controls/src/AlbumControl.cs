/*
 * Shows one album as a small card with cover art, title, artist, an explicit badge and a purchase
 * strip, and turns user actions into album events. The album constructor fills every child control
 * from the album, picks the availability text and buy-button label, and subscribes to the purchase
 * control's Purchase event. Clicks on the art, title or artist raise AlbumClick, and a purchase
 * raises BuyAlbum; both pass the stored album. SetImage and UpdateDisplay change the art and the
 * purchase state after construction.
 */
using System;

using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using LanviRo.Infrastructure.Themes;
using Solbenex.Repository;

using System.Resources;
using LanviRo.Desktop.Controls.Properties;

namespace LanviRo.Desktop.Controls
{
    public class AlbumControl : UserControl
    {

        #region construction and disposal

        /// <summary>
        /// Calls no InitializeComponent, so this instance has no child controls and no album.
        /// </summary>
        public AlbumControl()
        { }

        public AlbumControl(ThemeManager.Album album)
        {
            Album = album;

            DoubleBuffered = true;
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            UpdateStyles();

            InitializeComponent();

            // The generic album thumbnail stays in place until SetImage supplies the real cover.
            albumArt.Thumbnail = Thumbnailer.Instance.GetDefaultForMedia(Solbenex.Components.Common.MediaType.Album);
            title.Text = album.Title;
            artist.Text = album.Creator;
            // The badge appears only when the album is both explicit and purchasable.
            explicitText.Visible = album.IsExplicit && album.CanPurchase;
            purchaseControl.IsAvailable = album.IsReleased && album.CanPurchase;
            
            // Unreleased albums show their release date, and released but unpurchasable ones show
            // the temporarily-unavailable text; otherwise the designer's AvailableText is kept.
            // The short date format is used when the album is explicit.
            if (!album.IsReleased)
            {
                string format = (album.IsExplicit) ? Resources.AvailableDateFormatShort : Resources.AvailableDateFormatLong;
                purchaseControl.AvailableText = string.Format(Resources.AvailableDate, " ", album.ReleaseDate.ToString(format));
            }
            else if (!album.CanPurchase)
            {
                purchaseControl.AvailableText = string.Format(Resources.TemporarilyUnavailable, " ");
            }
            // Free albums get the free-download label; otherwise the price is formatted into the
            // BuyFor text.
            purchaseControl.BuyButtonText = album.IsFree ? Resources.FreeDownload : string.Format(Resources.BuyFor, album.Price);

            // set tooltips
            toolTip.SetToolTip(this.albumArt, title.Text);
            toolTip.SetToolTip(this.title, title.Text);
            toolTip.SetToolTip(this.artist, artist.Text);
            purchaseControl.Purchase+=new EventHandler<EventArgs>(buyButton_Click);

        }

        private readonly ThemeManager.Album Album;
        /// <summary>
        /// The empty default handler lets the event be raised without a null check.
        /// </summary>
        public event EventHandler<AlbumEventArgs> BuyAlbum = (e, f) => { };
        /// <summary>
        /// A public delegate field rather than an event, so outside code can replace it as well as
        /// add to it.
        /// </summary>
        public EventHandler<AlbumEventArgs> AlbumClick = (e, f) => { };

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
                albumArt.Dispose();
            }

            base.Dispose(disposing);
        }
        
        #endregion


        public void SetImage(Solbenex.Components.Common.Thumbnail thumbnail)
        {
            albumArt.Thumbnail = thumbnail;
            // Invalidate forces the panel to repaint with the new thumbnail.
            albumArt.Invalidate();
        }

        public void UpdateDisplay(IPurchase purchase)
        {
            purchaseControl.UpdateDisplay(purchase);
        }

        #region event handlers

        private void album_Click(object sender, EventArgs e)
        {
            AlbumClick(this, new AlbumEventArgs(Album));
        }

        private void buyButton_Click(object sender, EventArgs e)
        {
            this.BuyAlbum(this, new AlbumEventArgs(Album));
        }

        #endregion

        #region Component Designer generated code

        private IContainer components;
        private FadeImagePanel albumArt;
        private Label title;
        private Label artist;
        private ShadowPanel shadowPanel;
        private ToolTip toolTip;
        private PurchaseControl purchaseControl;
        private Infragistics.Win.Misc.UltraLabel explicitText;

        private void InitializeComponent()
        {
            this.components = new Container();
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            this.title = new Label();
            this.artist = new Label();
            this.toolTip = new ToolTip(this.components);
            this.purchaseControl = new PurchaseControl();
            this.shadowPanel = new ShadowPanel();
            this.albumArt = new FadeImagePanel();
            this.explicitText = new Infragistics.Win.Misc.UltraLabel();
            this.shadowPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // title
            // 
            this.title.AutoEllipsis = true;
            this.title.Cursor = Cursors.Hand;
            this.title.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.title.Location = new Point(75, 4);
            this.title.Name = "title";
            this.title.Size = new Size(154, 18);
            this.title.TabIndex = 2;
            this.title.Click += new EventHandler(this.album_Click);
            // 
            // artist
            // 
            this.artist.AutoEllipsis = true;
            this.artist.Cursor = Cursors.Hand;
            this.artist.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.artist.Location = new Point(75, 22);
            this.artist.Name = "artist";
            this.artist.Size = new Size(154, 18);
            this.artist.TabIndex = 3;
            this.artist.Click += new EventHandler(this.album_Click);
            // 
            // purchaseControl
            // 
            this.purchaseControl.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.purchaseControl.AvailableText = "Available December 28, 2009";
            this.purchaseControl.AvailableTextAlign = ContentAlignment.MiddleLeft;
            this.purchaseControl.BackColor = Color.Transparent;
            this.purchaseControl.BuyButtonText = "Buy for $0.99";
            this.purchaseControl.ForeColor = Color.Transparent;
            this.purchaseControl.IsAvailable = true;
            this.purchaseControl.Location = new Point(78, 46);
            this.purchaseControl.Name = "purchaseControl";
            this.purchaseControl.Size = new Size(152, 19);
            this.purchaseControl.TabIndex = 5;
            // 
            // shadowPanel
            // 
            this.shadowPanel.BackColor = Color.Transparent;
            this.shadowPanel.Controls.Add(this.albumArt);
            this.shadowPanel.Location = new Point(3, 3);
            this.shadowPanel.Name = "shadowPanel";
            this.shadowPanel.Size = new Size(69, 69);
            this.shadowPanel.TabIndex = 4;
            // 
            // albumArt
            // 
            this.albumArt.Cursor = Cursors.Hand;
            this.albumArt.FadeFactor = 1F;
            this.albumArt.FadeTime = 0.25F;
            this.albumArt.Location = new Point(0, 0);
            this.albumArt.Name = "albumArt";
            this.albumArt.Size = new Size(64, 64);
            this.albumArt.TabIndex = 0;
            this.albumArt.Thumbnail = null;
            this.albumArt.Click += new EventHandler(this.album_Click);
            // 
            // explicitText
            // 
            appearance1.BorderColor = Color.FromArgb(204, 0, 0);
            appearance1.ForeColor = Color.FromArgb(204, 0, 0);
            this.explicitText.Appearance = appearance1;
            this.explicitText.AutoSize = true;
            this.explicitText.BorderStyleOuter = Infragistics.Win.UIElementBorderStyle.Solid;
            this.explicitText.Font = new Font("Microsoft Sans Serif", 7F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.explicitText.Location = new Point(187, 49);
            this.explicitText.Name = "explicitText";
            this.explicitText.Size = new Size(36, 14);
            this.explicitText.TabIndex = 8;
            this.explicitText.Text = "Explicit";
            this.explicitText.UseAppStyling = false;
            this.explicitText.Visible = false;
            // 
            // AlbumControl
            // 
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.BackColor = Color.Transparent;
            this.Controls.Add(this.explicitText);
            this.Controls.Add(this.purchaseControl);
            this.Controls.Add(this.shadowPanel);
            this.Controls.Add(this.artist);
            this.Controls.Add(this.title);
            this.Name = "AlbumControl";
            this.Size = new Size(230, 100);
            this.shadowPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

    }
}
