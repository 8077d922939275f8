using System;
using System.Drawing;
using System.Windows.Forms;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Forms.Properties;

namespace LanviRo.Desktop.Views
{
    /// <summary>
    /// The light box that lists copy-protected songs a sync skipped. The left button asks for the
    /// help page and selects the left state, the right one closes; the tick box lets the user turn
    /// the warning off for later syncs.
    /// </summary>
    public class RemoveDRMDialog : LightBoxDialog
    {
        private TableLayoutPanel pnlContent;
        private Label lblMessage;
        private TextBox txtSongs;
        private CheckBox chkDontShowAgain;
        private FlowLayoutPanel pnlBottom;
        public ExtendedButton btnOpenITunes;
        public ExtendedButton btnCancel;

        public RemoveDRMDialog()
        {
            InitializeComponent();
        }

        public string Message
        {
            get { return lblMessage.Text; }
            set { lblMessage.Text = value; }
        }

        public string Songs
        {
            get { return txtSongs.Text; }
            set { txtSongs.Text = value; }
        }

        public bool ShowSongs
        {
            get { return txtSongs.Visible; }
            set { txtSongs.Visible = value; }
        }

        public bool ShowPreferenceOption
        {
            get { return chkDontShowAgain.Visible; }
            set { chkDontShowAgain.Visible = value; }
        }

        public bool DontShowAgain
        {
            get { return chkDontShowAgain.Checked; }
        }

        private void btnOpenITunes_Click(object sender, EventArgs e)
        {
            OnStateSelected(TriState.Left);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            OnStateSelected(TriState.Right);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            pnlContent = new TableLayoutPanel();
            lblMessage = new Label();
            txtSongs = new TextBox();
            chkDontShowAgain = new CheckBox();
            pnlBottom = new FlowLayoutPanel();
            btnCancel = new ExtendedButton();
            btnOpenITunes = new ExtendedButton();
            pnlBackdrop.SuspendLayout();
            pnlContent.SuspendLayout();
            pnlBottom.SuspendLayout();
            SuspendLayout();
            // 
            // pnlBackdrop
            // 
            pnlBackdrop.Controls.Add(pnlContent);
            pnlBackdrop.Controls.SetChildIndex(pnlContent, 0);
            // 
            // pnlContent
            // 
            pnlContent.BackColor = Color.Transparent;
            pnlContent.ColumnCount = 1;
            pnlContent.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlContent.Controls.Add(lblMessage, 0, 0);
            pnlContent.Controls.Add(txtSongs, 0, 1);
            pnlContent.Controls.Add(chkDontShowAgain, 0, 2);
            pnlContent.Controls.Add(pnlBottom, 0, 3);
            pnlContent.Dock = DockStyle.Fill;
            pnlContent.Name = "pnlContent";
            pnlContent.RowCount = 4;
            pnlContent.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            pnlContent.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            pnlContent.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            pnlContent.RowStyles.Add(new RowStyle(SizeType.Absolute, 46F));
            pnlContent.TabIndex = 1;
            // 
            // lblMessage
            // 
            lblMessage.AutoSize = true;
            lblMessage.ForeColor = Color.FromArgb(64, 64, 64);
            lblMessage.Margin = new Padding(10, 10, 10, 5);
            lblMessage.MaximumSize = new Size(500, 0);
            lblMessage.Name = "lblMessage";
            lblMessage.TabIndex = 0;
            lblMessage.Text = Resources.RemoveDRMDialogMessage;
            lblMessage.UseMnemonic = false;
            // 
            // txtSongs
            // 
            txtSongs.Dock = DockStyle.Fill;
            txtSongs.Margin = new Padding(10, 0, 10, 0);
            txtSongs.Multiline = true;
            txtSongs.Name = "txtSongs";
            txtSongs.ReadOnly = true;
            txtSongs.ScrollBars = ScrollBars.Vertical;
            txtSongs.TabIndex = 1;
            // 
            // chkDontShowAgain
            // 
            chkDontShowAgain.AutoSize = true;
            chkDontShowAgain.Margin = new Padding(10, 5, 10, 0);
            chkDontShowAgain.Name = "chkDontShowAgain";
            chkDontShowAgain.TabIndex = 2;
            chkDontShowAgain.Text = Resources.DoNotShowThisMessageAgainPrompt;
            chkDontShowAgain.UseVisualStyleBackColor = true;
            // 
            // pnlBottom
            // 
            pnlBottom.BackColor = Color.Transparent;
            pnlBottom.Controls.Add(btnCancel);
            pnlBottom.Controls.Add(btnOpenITunes);
            pnlBottom.Dock = DockStyle.Fill;
            pnlBottom.FlowDirection = FlowDirection.RightToLeft;
            pnlBottom.Name = "pnlBottom";
            pnlBottom.Padding = new Padding(0, 0, 5, 0);
            pnlBottom.TabIndex = 3;
            // 
            // btnCancel
            // 
            btnCancel.AutoSize = true;
            btnCancel.Margin = new Padding(5, 10, 5, 10);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 26);
            btnCancel.TabIndex = 5;
            btnCancel.Text = Resources.CloseCaption;
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // btnOpenITunes
            // 
            btnOpenITunes.AutoSize = true;
            btnOpenITunes.Margin = new Padding(5, 10, 5, 10);
            btnOpenITunes.Name = "btnOpenITunes";
            btnOpenITunes.Size = new Size(75, 26);
            btnOpenITunes.TabIndex = 4;
            btnOpenITunes.Text = Resources.HelpCaption;
            btnOpenITunes.UseVisualStyleBackColor = true;
            btnOpenITunes.Click += btnOpenITunes_Click;
            // 
            // RemoveDRMDialog
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.Transparent;
            Name = "RemoveDRMDialog";
            Size = new Size(526, 300);
            pnlBottom.ResumeLayout(false);
            pnlBottom.PerformLayout();
            pnlContent.ResumeLayout(false);
            pnlContent.PerformLayout();
            pnlBackdrop.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
