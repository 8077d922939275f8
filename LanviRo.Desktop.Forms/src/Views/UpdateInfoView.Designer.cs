namespace LanviRo.Desktop.Views
{
    partial class UpdateInfoView
    {
        private System.ComponentModel.IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateInfoView));
            this.InstallButton = new System.Windows.Forms.Button();
            this.Browser = new System.Windows.Forms.WebBrowser();
            this.Progress = new LanviRo.Desktop.Controls.ProgressWheel();
            this.ErrorLabel = new System.Windows.Forms.Label();
            this.extendedTableLayoutPanel1 = new LanviRo.Desktop.Controls.ExtendedTableLayoutPanel();
            this.btnLater = new System.Windows.Forms.Button();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.HeadingLabel = new System.Windows.Forms.Label();
            this.VersionLabel = new System.Windows.Forms.Label();
            this.extendedTableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // InstallButton
            // 
            resources.ApplyResources(this.InstallButton, "InstallButton");
            this.InstallButton.Name = "InstallButton";
            this.InstallButton.UseVisualStyleBackColor = true;
            this.InstallButton.Click += new System.EventHandler(this.InstallButton_Click);
            // 
            // Browser
            // 
            this.Browser.AllowWebBrowserDrop = false;
            resources.ApplyResources(this.Browser, "Browser");
            this.Browser.IsWebBrowserContextMenuEnabled = false;
            this.Browser.MaximumSize = new System.Drawing.Size(507, 230);
            this.Browser.MinimumSize = new System.Drawing.Size(100, 100);
            this.Browser.Name = "Browser";
            this.Browser.ScriptErrorsSuppressed = true;
            // 
            // Progress
            // 
            resources.ApplyResources(this.Progress, "Progress");
            this.Progress.CustomColor = System.Drawing.Color.FromArgb(205, 227, 239);
            this.Progress.Name = "Progress";
            // 
            // ErrorLabel
            // 
            resources.ApplyResources(this.ErrorLabel, "ErrorLabel");
            this.ErrorLabel.ForeColor = System.Drawing.Color.Red;
            this.ErrorLabel.Name = "ErrorLabel";
            // 
            // extendedTableLayoutPanel1
            // 
            resources.ApplyResources(this.extendedTableLayoutPanel1, "extendedTableLayoutPanel1");
            this.extendedTableLayoutPanel1.Controls.Add(this.btnLater, 3, 0);
            this.extendedTableLayoutPanel1.Controls.Add(this.InstallButton, 2, 0);
            this.extendedTableLayoutPanel1.Controls.Add(this.Progress, 1, 0);
            this.extendedTableLayoutPanel1.Controls.Add(this.ErrorLabel, 0, 0);
            this.extendedTableLayoutPanel1.Name = "extendedTableLayoutPanel1";
            // 
            // btnLater
            // 
            resources.ApplyResources(this.btnLater, "btnLater");
            this.btnLater.Name = "btnLater";
            this.btnLater.UseVisualStyleBackColor = true;
            this.btnLater.Click += new System.EventHandler(this.btnLater_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::LanviRo.Desktop.Forms.Properties.Resources.lanviRo_48x48;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // HeadingLabel
            // 
            resources.ApplyResources(this.HeadingLabel, "HeadingLabel");
            this.HeadingLabel.Name = "HeadingLabel";
            // 
            // VersionLabel
            // 
            resources.ApplyResources(this.VersionLabel, "VersionLabel");
            this.VersionLabel.Name = "VersionLabel";
            // 
            // UpdateInfoView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.HeadingLabel);
            this.Controls.Add(this.VersionLabel);
            this.Controls.Add(this.extendedTableLayoutPanel1);
            this.Controls.Add(this.Browser);
            this.Name = "UpdateInfoView";
            this.extendedTableLayoutPanel1.ResumeLayout(false);
            this.extendedTableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button InstallButton;
        private System.Windows.Forms.WebBrowser Browser;
        private LanviRo.Desktop.Controls.ProgressWheel Progress;
        private System.Windows.Forms.Label ErrorLabel;
        private LanviRo.Desktop.Controls.ExtendedTableLayoutPanel extendedTableLayoutPanel1;
        private System.Windows.Forms.Button btnLater;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label HeadingLabel;
        private System.Windows.Forms.Label VersionLabel;
    }
}
