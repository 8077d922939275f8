/*
 * A WinForms user control that shows one podcast: its title, homepage link, description, a line
 * with the episode count and last update, and artwork. Init stores the podcast, fills the labels
 * and requests the thumbnail, passing PlaylistThumbnailUpdated as the update callback. That
 * callback moves work onto the UI thread and applies a thumbnail only when its playlist id matches
 * the stored podcast. Clicking the link opens the homepage in a browser.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

using Solbenex.Components.Common;
using Solbenex.Repository;
using LanviRo.Desktop.Controls.Properties;
using LanviRo.Desktop.Themes;

namespace LanviRo.Desktop.Controls {    
    public class PodcastBadgeView : UserControl {
        /// <summary>
        /// InitializeComponent creates the child controls, so it has to run before Init or
        /// SetThumbnail touches them.
        /// </summary>
        public PodcastBadgeView() {
            InitializeComponent();
        }

        public void SetThumbnail(Thumbnail thumbnail) {
            // Takes ownership: the thumbnail is disposed on return, so the control keeps its own
            // image copy and callers must not use the thumbnail afterwards.
            using (thumbnail) {
                thumbnailImage.Image = thumbnail.ImageCopy();
                // Invalidate schedules a repaint so the new image is shown.
                thumbnailImage.Invalidate();
            }
        }

        public void Init(IPodcast podcast) {
            this.Podcast = podcast;

            // fill controls
            int episodeCount = podcast.Media.Count;
            string lastPublish = FuzzyTime.ToRelativeDate(podcast.LastUpdate);
            // A single episode uses a format that takes only the date. Every other count,
            // including zero, also passes the count.
            if (episodeCount == 1) {
                // For one episode the resource format gets only the relative date, and for any
                // other count it gets the count then the date.
                countAndLastPublishTime.Text = string.Format(Resources.PodcastEpisodeAndLastPublishTime, lastPublish);
            } else {
                countAndLastPublishTime.Text = string.Format(Resources.PodcastCountAndLastPublishTime, episodeCount, lastPublish);
            }
            lblTitle.Text = podcast.Name;
            linkLabel.Text = podcast.Homepage;
            lblDesc.Text = podcast.Description;

            // load thumbnail
            SetThumbnail(podcast.GetThumbnail(PlaylistThumbnailUpdated));
        }

        /// <summary>
        /// Podcast stays null until Init runs, which the thumbnail callback checks for.
        /// </summary>
        private IPodcast Podcast {
            get;
            set;
        }

        /// <summary>
        /// This delegate matches the callback's signature so BeginInvoke can queue the call with
        /// its two arguments.
        /// </summary>
        private delegate void PlaylistThumbnailUpdatedDelegate(Thumbnail thumbnail, IPlaylist playlist);
        private void PlaylistThumbnailUpdated(Thumbnail thumbnail, IPlaylist playlist) {
            if (InvokeRequired) {
                // Artwork updates can arrive off the UI thread, and controls may only be touched
                // on it. BeginInvoke re-posts this call to the UI thread without blocking the
                // caller.
                BeginInvoke(new PlaylistThumbnailUpdatedDelegate(PlaylistThumbnailUpdated), new object[] { thumbnail, playlist });
                return;
            }

            // Ignore updates for other playlists, or ones that arrive before Init has set Podcast,
            // so artwork from another playlist is not shown.
            if (Podcast != null && Podcast.Id.Equals(playlist.Id)) {
                SetThumbnail(thumbnail);
            }
        }

        protected override void Dispose(bool disposing) {
            // The components container is released only on an explicit Dispose, and base cleanup
            // runs in both cases.
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }    

        private void linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {            
             // The label text is the podcast homepage set in Init.
             CommonFunctions.OpenBrowser(linkLabel.Text);            
        }
        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PodcastBadgeView));
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblDesc = new System.Windows.Forms.Label();
            this.countAndLastPublishTime = new System.Windows.Forms.Label();
            this.linkLabel = new System.Windows.Forms.LinkLabel();
            this.shadowPanel = new LanviRo.Desktop.Controls.ShadowPanel();
            this.thumbnailImage = new Infragistics.Win.UltraWinEditors.UltraPictureBox();
            this.shadowPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            resources.ApplyResources(this.lblTitle, "lblTitle");
            this.lblTitle.AutoEllipsis = true;
            this.lblTitle.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(126)))), ((int)(((byte)(141)))), ((int)(((byte)(162)))));
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.UseMnemonic = false;
            // 
            // lblDesc
            // 
            resources.ApplyResources(this.lblDesc, "lblDesc");
            this.lblDesc.AutoEllipsis = true;
            this.lblDesc.ForeColor = System.Drawing.Color.Black;
            this.lblDesc.Name = "lblDesc";
            this.lblDesc.UseMnemonic = false;
            // 
            // countAndLastPublishTime
            // 
            resources.ApplyResources(this.countAndLastPublishTime, "countAndLastPublishTime");
            this.countAndLastPublishTime.AutoEllipsis = true;

            this.countAndLastPublishTime.ForeColor = System.Drawing.Color.Black;
            this.countAndLastPublishTime.Name = "countAndLastPublishTime";
            this.countAndLastPublishTime.UseMnemonic = false;
            // 
            // linkLabel
            // 
            resources.ApplyResources(this.linkLabel, "linkLabel");
            this.linkLabel.AutoEllipsis = true;
            this.linkLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.linkLabel.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(138)))), ((int)(((byte)(138)))), ((int)(((byte)(138)))));
            this.linkLabel.Name = "linkLabel";
            this.linkLabel.TabStop = true;
            this.linkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
            // 
            // shadowPanel
            // 
            this.shadowPanel.BackColor = System.Drawing.Color.Transparent;
            this.shadowPanel.Controls.Add(this.thumbnailImage);
            resources.ApplyResources(this.shadowPanel, "shadowPanel");
            this.shadowPanel.Name = "shadowPanel";
            // 
            // thumbnailImage
            // 
            this.thumbnailImage.BorderShadowColor = System.Drawing.Color.LightGray;
            this.thumbnailImage.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
            this.thumbnailImage.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.thumbnailImage, "thumbnailImage");
            this.thumbnailImage.Name = "thumbnailImage";
            // 
            // PodcastBadgeView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.linkLabel);
            this.Controls.Add(this.lblDesc);
            this.Controls.Add(this.countAndLastPublishTime);
            this.Controls.Add(this.shadowPanel);
            this.Name = "PodcastBadgeView";
            this.shadowPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        private IContainer components;
        private Label lblTitle;
        private Label lblDesc;
        private Label countAndLastPublishTime;
        private ShadowPanel shadowPanel;
        /// <summary>
        /// The picture box sits inside shadowPanel, and SetThumbnail replaces its image.
        /// </summary>
        private Infragistics.Win.UltraWinEditors.UltraPictureBox thumbnailImage;
        private LinkLabel linkLabel;
        #endregion
    }
}
