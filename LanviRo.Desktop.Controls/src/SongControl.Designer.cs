#pragma warning disable 1591

namespace LanviRo.Desktop.Controls
{
    partial class SongControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
                albumArt.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.Appearance appearance2 = new Infragistics.Win.Appearance();
            this.title = new System.Windows.Forms.Label();
            this.artist = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.explicitText = new Infragistics.Win.Misc.UltraLabel();
            this.purchaseControl = new LanviRo.Desktop.Controls.PurchaseControl();
            this.shadowPanel = new LanviRo.Desktop.Controls.ShadowPanel();
            this.albumArt = new LanviRo.Desktop.Controls.SongPlaybackControl();
            this.shadowPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // title
            // 
            this.title.AutoEllipsis = true;
            this.title.Cursor = System.Windows.Forms.Cursors.Hand;
            this.title.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.title.Location = new System.Drawing.Point(41, 8);
            this.title.Name = "title";
            this.title.Size = new System.Drawing.Size(174, 14);
            this.title.TabIndex = 4;
            this.title.Click += new System.EventHandler(this.Song_Click);
            // 
            // artist
            // 
            this.artist.AutoEllipsis = true;
            this.artist.Cursor = System.Windows.Forms.Cursors.Hand;
            this.artist.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.artist.Location = new System.Drawing.Point(41, 22);
            this.artist.Name = "artist";
            this.artist.Size = new System.Drawing.Size(174, 18);
            this.artist.TabIndex = 5;
            this.artist.Click += new System.EventHandler(this.Song_Click);
            // 
            // explicitText
            // 
            appearance2.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            appearance2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.explicitText.Appearance = appearance2;
            this.explicitText.AutoSize = true;
            this.explicitText.BorderStyleOuter = Infragistics.Win.UIElementBorderStyle.Solid;
            this.explicitText.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.explicitText.Location = new System.Drawing.Point(268, 32);
            this.explicitText.Name = "explicitText";
            this.explicitText.Size = new System.Drawing.Size(36, 14);
            this.explicitText.TabIndex = 7;
            this.explicitText.Text = "Explicit";
            this.explicitText.UseAppStyling = false;
            // 
            // purchaseControl
            // 
            this.purchaseControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.purchaseControl.AvailableText = "Available December 28, 2009";
            this.purchaseControl.AvailableTextAlign = System.Drawing.ContentAlignment.TopRight;
            this.purchaseControl.BackColor = System.Drawing.Color.Transparent;
            this.purchaseControl.BuyButtonText = "Buy for $0.99";
            this.purchaseControl.ForeColor = System.Drawing.Color.Transparent;
            this.purchaseControl.IsAvailable = true;
            this.purchaseControl.Location = new System.Drawing.Point(220, 6);
            this.purchaseControl.Name = "purchaseControl";
            this.purchaseControl.Size = new System.Drawing.Size(95, 23);
            this.purchaseControl.TabIndex = 8;
            this.purchaseControl.Purchase += new System.EventHandler<System.EventArgs>(this.Buy_Click);
            // 
            // shadowPanel
            // 
            this.shadowPanel.BackColor = System.Drawing.Color.Transparent;
            this.shadowPanel.Controls.Add(this.albumArt);
            this.shadowPanel.Location = new System.Drawing.Point(3, 6);
            this.shadowPanel.Name = "shadowPanel";
            this.shadowPanel.Size = new System.Drawing.Size(37, 37);
            this.shadowPanel.TabIndex = 6;
            // 
            // albumArt
            // 
            this.albumArt.FadeFactor = 1F;
            this.albumArt.FadeTime = 0.25F;
            this.albumArt.Location = new System.Drawing.Point(0, 0);
            this.albumArt.Name = "albumArt";
            this.albumArt.PlaybackStatus = LanviRo.Desktop.Controls.StreamingPlaybackStatus.Stopped;
            this.albumArt.ShowPlaybackStatus = false;
            this.albumArt.Size = new System.Drawing.Size(32, 32);
            this.albumArt.TabIndex = 1;
            this.albumArt.Thumbnail = null;
            this.albumArt.MouseLeave += new System.EventHandler(this.albumArt_MouseLeave);
            this.albumArt.Click += new System.EventHandler(this.albumArt_Click);
            this.albumArt.MouseEnter += new System.EventHandler(this.albumArt_MouseEnter);
            // 
            // SongControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.purchaseControl);
            this.Controls.Add(this.explicitText);
            this.Controls.Add(this.shadowPanel);
            this.Controls.Add(this.artist);
            this.Controls.Add(this.title);
            this.Name = "SongControl";
            this.Size = new System.Drawing.Size(320, 50);
            this.shadowPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion 

        private SongPlaybackControl albumArt;
        private System.Windows.Forms.Label title;
        private System.Windows.Forms.Label artist;
        private ShadowPanel shadowPanel;
        private System.Windows.Forms.ToolTip toolTip;
        private Infragistics.Win.Misc.UltraLabel explicitText;
        private PurchaseControl purchaseControl;
    }
}
