using System;
using System.Windows.Forms;
using System.Drawing;

using Solbenex.Components.Common;
using Solbenex.Repository;

using LanviRo.Infrastructure.Themes;
using LanviRo.Desktop.Controls.Properties;

namespace LanviRo.Desktop.Controls {
    public class AlbumDetailsControl : UserControl {
        private Thumbnail albumThumbnail;
        private FadeImagePanel pictureBox;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public SongListControl SongListControl {
            get { return songListControl; }
        }

        #region Events

        public event EventHandler<AlbumEventArgs> BuyAlbum = delegate {};
        public event EventHandler TermsOfUseClicked = delegate {};

        #endregion

        #region Constructors

        public AlbumDetailsControl()  {
            InitializeComponent();
            this.DoubleBuffered = true;
            this.SetStyle( ControlStyles.UserPaint |
                            ControlStyles.AllPaintingInWmPaint |
                            ControlStyles.OptimizedDoubleBuffer, true );
            this.UpdateStyles();

            largeAlbumControl.AlbumArtClick += OnAlbumArtClick;
            largeAlbumControl.BuyAlbum += OnBuyAlbum;
        }

        protected override Point ScrollToControl(Control activeControl) {
            return DisplayRectangle.Location;
        }

        #endregion

        #region Events

        public void ShowResults(ThemeManager.Album album) {
            largeAlbumControl.SetAlbum(album);
            if (album.IsExplicit) {
                foreach (ThemeManager.Track track in album.TrackList) {
                    track.IsExplicit = true;
                }
            }

            termsOfUseLabel.Text = string.Format(Resources.AmazonTermsOfUse, album.Seller, Resources.AmazonTermsOfUseLink);
            termsOfUseLabel.LinkArea = new LinkArea(termsOfUseLabel.Text.IndexOf(Resources.AmazonTermsOfUseLink), Resources.AmazonTermsOfUseLink.Length);
            
            // HACK: this sets the focused region to the largeAlbumControl 
            ResetScroll();
            songListControl.ShowSearchResults(album.TrackList, 1);
            AlbumArtworker.Instance.AddFirst(
                new AlbumArtworkerInfo(album.LargeImage, album.ASIN, ThumbnailUpdated));
        }

        private void ResetScroll() {
            VerticalScroll.Value = 0;
            VerticalScroll.Value = 0;
            HorizontalScroll.Value = 0;
            HorizontalScroll.Value = 0;
        }

        private delegate void UpdateDisplayDelegate(AlbumPurchase purchase);
        public void UpdateDisplay(TrackPurchase purchase) {
            SongListControl.UpdateTrackDisplay(purchase);
        }

        public void UpdateDisplay(AlbumPurchase purchase) {
            if (InvokeRequired) {
                BeginInvoke(new UpdateDisplayDelegate(UpdateDisplay),purchase);
                return;
            }
            largeAlbumControl.UpdateDisplay(purchase);
        }

        private void ThumbnailUpdated(Thumbnail thumbnail, string asin) {
            if (albumThumbnail != null)
                albumThumbnail.Dispose();
            albumThumbnail = thumbnail;
            largeAlbumControl.SetImage(thumbnail.ImageCopy());
        }

        private void OnBuyAlbum(object sender, AlbumEventArgs e) {
            BuyAlbum(this, e);
        }

        private void OnAlbumArtClick(object sender, AlbumEventArgs e) {
            if (albumThumbnail == null) { return; }
            pictureBox = new FadeImagePanel();
            pictureBox.Thumbnail = (Thumbnail)albumThumbnail.Clone();
            pictureBox.Width = pictureBox.Thumbnail.Size.Width;
            pictureBox.Height = pictureBox.Thumbnail.Size.Height;
            pictureBox.Click += pictureBox_Click;

            using(PopupContainer popupContainer = new PopupContainer(pictureBox, this) ) {    
                popupContainer.AnimationSpeed = 200;
                popupContainer.FormAnimationStep += popupContainer_FormAnimationStep;
                popupContainer.HorizontalPlacement = ePlacement.BottomRight;
                popupContainer.DropDownClosed += OnDropDownClosed;
                popupContainer.Show( MousePosition );
            }
        }

        private void popupContainer_FormAnimationStep( object sender, FormAnimationEventArgs e ) 
        {
            pictureBox.FadeFactor = e.Progress;
        }

        private void pictureBox_Click( object sender, EventArgs e )
        {
            pictureBox.Parent.Hide();
        }

        private void OnDropDownClosed( object sender, EventArgs e )
        {
            pictureBox.Dispose();
        }

        private void termsOfUseLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            TermsOfUseClicked(this, EventArgs.Empty);
        }

        #endregion

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )  {
            if( disposing && components != null) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent() {
            this.extendedPanel1 = new ExtendedPanel();
            this.largeAlbumControl = new LargeAlbumControl();
            this.termsOfUsePanel = new ExtendedPanel();
            this.termsOfUseLabel = new System.Windows.Forms.LinkLabel();
            this.songListControl = new SongListControl();
            this.extendedPanel1.SuspendLayout();
            this.termsOfUsePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // extendedPanel1
            // 
            this.extendedPanel1.BackColor = System.Drawing.Color.FromArgb( ( (int)( ( (byte)( 241 ) ) ) ), ( (int)( ( (byte)( 241 ) ) ) ), ( (int)( ( (byte)( 241 ) ) ) ) );
            this.extendedPanel1.Controls.Add( this.largeAlbumControl );
            this.extendedPanel1.Location = new System.Drawing.Point( 0, 0 );
            this.extendedPanel1.Name = "extendedPanel1";
            this.extendedPanel1.Size = new System.Drawing.Size( 824, 220 );
            this.extendedPanel1.TabIndex = 3;
            // 
            // largeAlbumControl
            // 
            this.largeAlbumControl.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.largeAlbumControl.BackColor = System.Drawing.Color.Transparent;
            this.largeAlbumControl.Location = new System.Drawing.Point( 30, 30 );
            this.largeAlbumControl.Name = "largeAlbumControl";
            this.largeAlbumControl.Size = new System.Drawing.Size( 694, 160 );
            this.largeAlbumControl.TabIndex = 1;
            // 
            // termsOfUsePanel
            // 
            this.termsOfUsePanel.BackColor = System.Drawing.Color.White;
            this.termsOfUsePanel.Controls.Add( this.termsOfUseLabel );
            this.termsOfUsePanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.termsOfUsePanel.Location = new System.Drawing.Point( 0, 486 );
            this.termsOfUsePanel.Name = "termsOfUsePanel";
            this.termsOfUsePanel.Size = new System.Drawing.Size( 908, 50 );
            this.termsOfUsePanel.TabIndex = 2;
            // 
            // termsOfUseLabel
            // 
            this.termsOfUseLabel.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.termsOfUseLabel.BackColor = System.Drawing.Color.Transparent;
            this.termsOfUseLabel.ForeColor = System.Drawing.Color.FromArgb( ( (int)( ( (byte)( 94 ) ) ) ), ( (int)( ( (byte)( 94 ) ) ) ), ( (int)( ( (byte)( 94 ) ) ) ) );
            this.termsOfUseLabel.LinkArea = new System.Windows.Forms.LinkArea( 68, 19 );
            this.termsOfUseLabel.LinkColor = System.Drawing.Color.FromArgb( ( (int)( ( (byte)( 94 ) ) ) ), ( (int)( ( (byte)( 94 ) ) ) ), ( (int)( ( (byte)( 94 ) ) ) ) );
            this.termsOfUseLabel.Location = new System.Drawing.Point( 0, 30 );
            this.termsOfUseLabel.Name = "termsOfUseLabel";
            this.termsOfUseLabel.Size = new System.Drawing.Size( 908, 13 );
            this.termsOfUseLabel.TabIndex = 0;
            this.termsOfUseLabel.Text = "TERMS OF USE";
            this.termsOfUseLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.termsOfUseLabel.UseCompatibleTextRendering = true;
            this.termsOfUseLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler( this.termsOfUseLabel_LinkClicked );
            // 
            // songListControl
            // 
            this.songListControl.Anchor = ( (System.Windows.Forms.AnchorStyles)( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.songListControl.Location = new System.Drawing.Point( 0, 220 );
            this.songListControl.Name = "songListControl";
            this.songListControl.ShowTrackNumber = true;
            this.songListControl.Size = new System.Drawing.Size( 908, 230 );
            this.songListControl.TabIndex = 0;
            // 
            // AlbumDetailsControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add( this.extendedPanel1 );
            this.Controls.Add( this.termsOfUsePanel );
            this.Controls.Add( this.songListControl );
            this.DoubleBuffered = true;
            this.Margin = new System.Windows.Forms.Padding( 0 );
            this.Name = "AlbumDetailsControl";
            this.Size = new System.Drawing.Size( 908, 536 );
            this.extendedPanel1.ResumeLayout( false );
            this.termsOfUsePanel.ResumeLayout( false );
            this.ResumeLayout( false );
        }

        #endregion

        private SongListControl songListControl;
        private LargeAlbumControl largeAlbumControl;
        private ExtendedPanel termsOfUsePanel;
        private System.Windows.Forms.LinkLabel termsOfUseLabel;
        private ExtendedPanel extendedPanel1;
    }
}
