namespace LanviRo.Desktop.Views
{
    partial class TrackPropertiesDialog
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
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TrackPropertiesDialog));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.Ok = new System.Windows.Forms.Button();
            this.Cancel = new System.Windows.Forms.Button();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.pnlBottomControls = new System.Windows.Forms.Panel();
            this.trackTitleLabel = new System.Windows.Forms.Label();
            this.title = new System.Windows.Forms.TextBox();
            this.artist = new System.Windows.Forms.ComboBox();
            this.artistLabel = new System.Windows.Forms.Label();
            this.genreLabel = new System.Windows.Forms.Label();
            this.genre = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.album = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.disc = new System.Windows.Forms.TextBox();
            this.totalDiscs = new System.Windows.Forms.TextBox();
            this.label6 = new System.Windows.Forms.Label();
            this.year = new System.Windows.Forms.TextBox();
            this.composer = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.albumArt = new System.Windows.Forms.PictureBox();
            this.label8 = new System.Windows.Forms.Label();
            this.addButton = new System.Windows.Forms.Button();
            this.removeButton = new System.Windows.Forms.Button();
            this.applyToTracksCheck = new System.Windows.Forms.CheckBox();
            this.albumArtist = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.totalTracks = new System.Windows.Forms.TextBox();
            this.track = new System.Windows.Forms.TextBox();
            this.compilation = new System.Windows.Forms.CheckBox();
            this.ratings = new LanviRo.Desktop.Controls.StarRatingComboBox();
            this.variousAlbumArt = new System.Windows.Forms.Label();
            this.download = new System.Windows.Forms.Button();
            this.progressWheel = new LanviRo.Desktop.Controls.ProgressWheel();
            this.downloadError = new System.Windows.Forms.Label();
            this.lblAddError = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.pnlBottomControls.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.albumArt)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.Ok, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.Cancel, 1, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // Ok
            // 
            resources.ApplyResources(this.Ok, "Ok");
            this.Ok.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Ok.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.Ok.Name = "Ok";
            this.Ok.UseVisualStyleBackColor = true;
            this.Ok.Click += new System.EventHandler(this.Ok_Click);
            // 
            // Cancel
            // 
            resources.ApplyResources(this.Cancel, "Cancel");
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.Cancel.Name = "Cancel";
            this.Cancel.UseVisualStyleBackColor = true;
            this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // pnlBottomControls
            // 
            resources.ApplyResources(this.pnlBottomControls, "pnlBottomControls");
            this.pnlBottomControls.BackColor = System.Drawing.SystemColors.Control;
            this.pnlBottomControls.Controls.Add(this.tableLayoutPanel2);
            this.pnlBottomControls.Controls.Add(this.tableLayoutPanel1);
            this.pnlBottomControls.Name = "pnlBottomControls";
            // 
            // trackTitleLabel
            // 
            this.trackTitleLabel.ForeColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.trackTitleLabel, "trackTitleLabel");
            this.trackTitleLabel.Name = "trackTitleLabel";
            // 
            // title
            // 
            resources.ApplyResources(this.title, "title");
            this.title.Name = "title";
            // 
            // artist
            // 
            this.artist.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            resources.ApplyResources(this.artist, "artist");
            this.artist.Name = "artist";
            this.artist.TextChanged += new System.EventHandler(this.artist_TextChanged);
            // 
            // artistLabel
            // 
            this.artistLabel.ForeColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.artistLabel, "artistLabel");
            this.artistLabel.Name = "artistLabel";
            // 
            // genreLabel
            // 
            this.genreLabel.ForeColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.genreLabel, "genreLabel");
            this.genreLabel.Name = "genreLabel";
            // 
            // genre
            // 
            this.genre.FormattingEnabled = true;
            resources.ApplyResources(this.genre, "genre");
            this.genre.Name = "genre";
            // 
            // label1
            // 
            this.label1.ForeColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            this.label2.ForeColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // album
            // 
            this.album.FormattingEnabled = true;
            resources.ApplyResources(this.album, "album");
            this.album.Name = "album";
            this.album.TextChanged += new System.EventHandler(this.album_TextChanged);
            // 
            // label4
            // 
            this.label4.ForeColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // disc
            // 
            resources.ApplyResources(this.disc, "disc");
            this.disc.Name = "disc";
            // 
            // totalDiscs
            // 
            resources.ApplyResources(this.totalDiscs, "totalDiscs");
            this.totalDiscs.Name = "totalDiscs";
            // 
            // label6
            // 
            this.label6.ForeColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // year
            // 
            resources.ApplyResources(this.year, "year");
            this.year.Name = "year";
            // 
            // composer
            // 
            resources.ApplyResources(this.composer, "composer");
            this.composer.Name = "composer";
            // 
            // label7
            // 
            this.label7.ForeColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // albumArt
            // 
            this.albumArt.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.albumArt, "albumArt");
            this.albumArt.Name = "albumArt";
            this.albumArt.TabStop = false;
            // 
            // label8
            // 
            this.label8.ForeColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // addButton
            // 
            resources.ApplyResources(this.addButton, "addButton");
            this.addButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.addButton.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.addButton.Name = "addButton";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.addButton_Click);
            // 
            // removeButton
            // 
            resources.ApplyResources(this.removeButton, "removeButton");
            this.removeButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.removeButton.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.removeButton.Name = "removeButton";
            this.removeButton.UseVisualStyleBackColor = true;
            this.removeButton.Click += new System.EventHandler(this.removeButton_Click);
            // 
            // applyToTracksCheck
            // 
            resources.ApplyResources(this.applyToTracksCheck, "applyToTracksCheck");
            this.applyToTracksCheck.Name = "applyToTracksCheck";
            this.applyToTracksCheck.UseVisualStyleBackColor = true;
            // 
            // albumArtist
            // 
            this.albumArtist.FormattingEnabled = true;
            resources.ApplyResources(this.albumArtist, "albumArtist");
            this.albumArtist.Name = "albumArtist";
            // 
            // label3
            // 
            this.label3.ForeColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label9
            // 
            this.label9.ForeColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // label5
            // 
            this.label5.ForeColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label10
            // 
            this.label10.ForeColor = System.Drawing.Color.Black;
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // totalTracks
            // 
            resources.ApplyResources(this.totalTracks, "totalTracks");
            this.totalTracks.Name = "totalTracks";
            // 
            // track
            // 
            resources.ApplyResources(this.track, "track");
            this.track.Name = "track";
            // 
            // compilation
            // 
            resources.ApplyResources(this.compilation, "compilation");
            this.compilation.Name = "compilation";
            this.compilation.UseVisualStyleBackColor = true;
            // 
            // ratings
            // 
            resources.ApplyResources(this.ratings, "ratings");
            this.ratings.Name = "ratings";
            this.ratings.Rating = ((short)(0));
            this.ratings.UseVisualStyleBackColor = true;
            // 
            // variousAlbumArt
            // 
            this.variousAlbumArt.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.variousAlbumArt, "variousAlbumArt");
            this.variousAlbumArt.Name = "variousAlbumArt";
            // 
            // download
            // 
            resources.ApplyResources(this.download, "download");
            this.download.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.download.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.download.Name = "download";
            this.download.UseVisualStyleBackColor = true;
            this.download.Click += new System.EventHandler(this.download_Click);
            // 
            // progressWheel
            // 
            this.progressWheel.CustomColor = System.Drawing.Color.Empty;
            this.progressWheel.Grayscale = true;
            resources.ApplyResources(this.progressWheel, "progressWheel");
            this.progressWheel.Name = "progressWheel";
            // 
            // downloadError
            // 
            this.downloadError.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            resources.ApplyResources(this.downloadError, "downloadError");
            this.downloadError.Name = "downloadError";
            // 
            // lblAddError
            // 
            this.lblAddError.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            resources.ApplyResources(this.lblAddError, "lblAddError");
            this.lblAddError.Name = "lblAddError";
            // 
            // TrackPropertiesDialog
            // 
            this.AcceptButton = this.Ok;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.Cancel;
            this.Controls.Add(this.lblAddError);
            this.Controls.Add(this.progressWheel);
            this.Controls.Add(this.download);
            this.Controls.Add(this.variousAlbumArt);
            this.Controls.Add(this.ratings);
            this.Controls.Add(this.compilation);
            this.Controls.Add(this.totalTracks);
            this.Controls.Add(this.track);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.albumArtist);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.applyToTracksCheck);
            this.Controls.Add(this.removeButton);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.albumArt);
            this.Controls.Add(this.composer);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.year);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.totalDiscs);
            this.Controls.Add(this.disc);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.album);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.genre);
            this.Controls.Add(this.genreLabel);
            this.Controls.Add(this.artist);
            this.Controls.Add(this.artistLabel);
            this.Controls.Add(this.title);
            this.Controls.Add(this.trackTitleLabel);
            this.Controls.Add(this.pnlBottomControls);
            this.Controls.Add(this.label10);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.downloadError);
            this.MinimumSize = new System.Drawing.Size(300, 313);
            this.Name = "TrackPropertiesDialog";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.pnlBottomControls.ResumeLayout(false);
            this.pnlBottomControls.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.albumArt)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        internal System.Windows.Forms.Button Cancel;
        internal System.Windows.Forms.Button Ok;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Panel pnlBottomControls;
        internal System.Windows.Forms.Label trackTitleLabel;
        private System.Windows.Forms.TextBox title;
        private System.Windows.Forms.ComboBox artist;
        internal System.Windows.Forms.Label artistLabel;
        internal System.Windows.Forms.Label genreLabel;
        private System.Windows.Forms.ComboBox genre;
        internal System.Windows.Forms.Label label1;
        internal System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox album;
        internal System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox disc;
        private System.Windows.Forms.TextBox totalDiscs;
        internal System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox year;
        private System.Windows.Forms.ComboBox composer;
        internal System.Windows.Forms.Label label7;
        private System.Windows.Forms.PictureBox albumArt;
        internal System.Windows.Forms.Label label8;
        internal System.Windows.Forms.Button addButton;
        internal System.Windows.Forms.Button removeButton;
        private System.Windows.Forms.CheckBox applyToTracksCheck;
        private System.Windows.Forms.ComboBox albumArtist;
        internal System.Windows.Forms.Label label3;
        internal System.Windows.Forms.Label label9;
        internal System.Windows.Forms.Label label5;
        internal System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox totalTracks;
        private System.Windows.Forms.TextBox track;
        private System.Windows.Forms.CheckBox compilation;
        private LanviRo.Desktop.Controls.StarRatingComboBox ratings;
        private System.Windows.Forms.Label variousAlbumArt;
        internal System.Windows.Forms.Button download;
        private LanviRo.Desktop.Controls.ProgressWheel progressWheel;
        private System.Windows.Forms.Label downloadError;
        private System.Windows.Forms.Label lblAddError;
    }
}
