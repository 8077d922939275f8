using System;
using System.Drawing;
using System.Windows.Forms;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Desktop.Interfaces;

namespace LanviRo.Desktop.Views
{
    /// <summary>
    /// The right-pane page shown while the library has no playlists: it offers to import the
    /// playlists of iTunes and Windows Media Player, or to make a new playlist. Both actions wait
    /// while the library is still loading.
    /// </summary>
    public class PlaylistSetupView : UserControl
    {
        private TableLayoutPanel pnlContent;
        private Label lblTitle;
        private Label lblImport;
        private CheckBox chkITunes;
        private CheckBox chkWmp;
        private Button btnImport;
        private Label lblCreate;
        private Button btnCreate;
        private FlowLayoutPanel pnlLoading;
        private ProgressWheel progressWheel;
        private Label lblLoading;
        private bool loading;

        public event EventHandler<PlaylistSetupImportEventArgs> PlaylistSetupImport = delegate { };
        public event EventHandler PlaylistSetupCreate = delegate { };

        public PlaylistSetupView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// May be called from the library's loading thread.
        /// </summary>
        public void ShowLoading(bool loading)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<bool>(ShowLoading), loading);
                return;
            }
            this.loading = loading;
            pnlLoading.Visible = loading;
            if (loading)
                ProgressWheel.ShowProgressWheel(progressWheel);
            else
                ProgressWheel.HideProgressWheel(progressWheel);
            chkITunes.Enabled = !loading;
            chkWmp.Enabled = !loading;
            btnCreate.Enabled = !loading;
            UpdateImportButton();
        }

        /// <summary>
        /// Import needs a loaded library and at least one player ticked.
        /// </summary>
        private void UpdateImportButton()
        {
            btnImport.Enabled = !loading && (chkITunes.Checked || chkWmp.Checked);
        }

        private void chkSource_CheckedChanged(object sender, EventArgs e)
        {
            UpdateImportButton();
        }

        private void btnImport_Click(object sender, EventArgs e)
        {
            PlaylistSetupImport(this, new PlaylistSetupImportEventArgs(chkITunes.Checked, chkWmp.Checked));
        }

        private void btnCreate_Click(object sender, EventArgs e)
        {
            PlaylistSetupCreate(this, EventArgs.Empty);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            pnlContent = new TableLayoutPanel();
            lblTitle = new Label();
            lblImport = new Label();
            chkITunes = new CheckBox();
            chkWmp = new CheckBox();
            btnImport = new Button();
            lblCreate = new Label();
            btnCreate = new Button();
            pnlLoading = new FlowLayoutPanel();
            progressWheel = new ProgressWheel();
            lblLoading = new Label();
            pnlContent.SuspendLayout();
            pnlLoading.SuspendLayout();
            SuspendLayout();
            // 
            // pnlContent
            // 
            pnlContent.ColumnCount = 1;
            pnlContent.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlContent.Controls.Add(lblTitle, 0, 0);
            pnlContent.Controls.Add(pnlLoading, 0, 1);
            pnlContent.Controls.Add(lblImport, 0, 2);
            pnlContent.Controls.Add(chkITunes, 0, 3);
            pnlContent.Controls.Add(chkWmp, 0, 4);
            pnlContent.Controls.Add(btnImport, 0, 5);
            pnlContent.Controls.Add(lblCreate, 0, 6);
            pnlContent.Controls.Add(btnCreate, 0, 7);
            pnlContent.Dock = DockStyle.Fill;
            pnlContent.Name = "pnlContent";
            pnlContent.Padding = new Padding(30, 30, 30, 0);
            pnlContent.RowCount = 9;
            for (int row = 0; row < 8; row++)
            {
                pnlContent.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            }
            pnlContent.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            pnlContent.TabIndex = 0;
            // 
            // lblTitle
            // 
            lblTitle.AutoSize = true;
            lblTitle.Font = new Font("Microsoft Sans Serif", 14F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblTitle.ForeColor = Color.FromArgb(64, 64, 64);
            lblTitle.Margin = new Padding(0, 0, 0, 15);
            lblTitle.Name = "lblTitle";
            lblTitle.Text = "Set up your playlists";
            // 
            // pnlLoading
            // 
            pnlLoading.AutoSize = true;
            pnlLoading.Controls.Add(progressWheel);
            pnlLoading.Controls.Add(lblLoading);
            pnlLoading.Margin = new Padding(0, 0, 0, 10);
            pnlLoading.Name = "pnlLoading";
            pnlLoading.Visible = false;
            // 
            // progressWheel
            // 
            progressWheel.Grayscale = true;
            progressWheel.Name = "progressWheel";
            progressWheel.Size = new Size(20, 20);
            // 
            // lblLoading
            // 
            lblLoading.AutoSize = true;
            lblLoading.Margin = new Padding(5, 4, 0, 0);
            lblLoading.Name = "lblLoading";
            lblLoading.Text = Resources.StartupProgressMessageLoading;
            // 
            // lblImport
            // 
            lblImport.AutoSize = true;
            lblImport.ForeColor = Color.FromArgb(64, 64, 64);
            lblImport.Margin = new Padding(0, 0, 0, 5);
            lblImport.Name = "lblImport";
            lblImport.Text = "Import the playlists you already have in:";
            // 
            // chkITunes
            // 
            chkITunes.AutoSize = true;
            chkITunes.Name = "chkITunes";
            chkITunes.TabIndex = 0;
            chkITunes.Text = "iTunes";
            chkITunes.UseVisualStyleBackColor = true;
            chkITunes.CheckedChanged += chkSource_CheckedChanged;
            // 
            // chkWmp
            // 
            chkWmp.AutoSize = true;
            chkWmp.Name = "chkWmp";
            chkWmp.TabIndex = 1;
            chkWmp.Text = "Windows Media Player";
            chkWmp.UseVisualStyleBackColor = true;
            chkWmp.CheckedChanged += chkSource_CheckedChanged;
            // 
            // btnImport
            // 
            btnImport.AutoSize = true;
            btnImport.Enabled = false;
            btnImport.Margin = new Padding(0, 5, 0, 20);
            btnImport.Name = "btnImport";
            btnImport.TabIndex = 2;
            btnImport.Text = Resources.ImportMenuCaption;
            btnImport.UseVisualStyleBackColor = true;
            btnImport.Click += btnImport_Click;
            // 
            // lblCreate
            // 
            lblCreate.AutoSize = true;
            lblCreate.ForeColor = Color.FromArgb(64, 64, 64);
            lblCreate.Margin = new Padding(0, 0, 0, 5);
            lblCreate.Name = "lblCreate";
            lblCreate.Text = "Or start a new playlist and drag media onto it:";
            // 
            // btnCreate
            // 
            btnCreate.AutoSize = true;
            btnCreate.Name = "btnCreate";
            btnCreate.TabIndex = 3;
            btnCreate.Text = Resources.NewPlaylistCaption;
            btnCreate.UseVisualStyleBackColor = true;
            btnCreate.Click += btnCreate_Click;
            // 
            // PlaylistSetupView
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            Controls.Add(pnlContent);
            Name = "PlaylistSetupView";
            Size = new Size(600, 400);
            pnlLoading.ResumeLayout(false);
            pnlLoading.PerformLayout();
            pnlContent.ResumeLayout(false);
            pnlContent.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
