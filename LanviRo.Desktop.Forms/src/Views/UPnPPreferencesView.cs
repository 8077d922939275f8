/*
 * Shows and edits whether the library is shared and its network name. Code pushes state in through
 * UpdateDisplay, which hops to the UI thread when needed. The user's edits come back out as
 * events. The updating flag keeps the full fill from echoing its own changes back as user edits.
 * The two-argument overload refreshes only the status line and whether the name box is enabled,
 * and it ends every full fill.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace LanviRo.Desktop.Views
{
    /// <summary>
    /// The sharing page of the preferences: whether the library is shared on the home network and
    /// the name it is shared under. The user's edits raise UPnPSharingChanged and
    /// LibraryNameChanged; values set by UpdateDisplay raise nothing.
    /// </summary>
    public class UPnPPreferencesView : UserControl
    {
        /// <summary>
        /// Needed to re-post the three-argument overload with BeginInvoke; the two-argument one
        /// uses Action&lt;bool, string&gt; instead.
        /// </summary>
        private delegate void UpdateDisplayDelegate(bool libraryLoaded, bool sharingOn, string friendlyName);

        private TableLayoutPanel pnlContent;
        private CheckBox chkShare;
        private Label lblName;
        private TextBox txtName;
        private Label lblStatus;
        private Label lblError;
        /// <summary>
        /// Set while the display is filled from code, so the change handlers stay quiet.
        /// </summary>
        private bool updating;

        public event EventHandler UPnPSharingChanged = delegate { };
        public event EventHandler LibraryNameChanged = delegate { };

        public UPnPPreferencesView()
        {
            InitializeComponent();
        }

        public string FriendlyName
        {
            get { return txtName.Text; }
        }

        public bool IsSharingOn
        {
            get { return chkShare.Checked; }
        }

        /// <summary>
        /// Fills the page. Sharing can be switched only once the library has started loading. May
        /// be called from the library's loading thread.
        /// </summary>
        public void UpdateDisplay(bool libraryLoaded, bool sharingOn, string friendlyName)
        {
            if (InvokeRequired)
            {
                // BeginInvoke returns at once, so the caller does not wait; the fill runs later on
                // the UI thread.
                BeginInvoke(new UpdateDisplayDelegate(UpdateDisplay), libraryLoaded, sharingOn, friendlyName);
                return;
            }
            // The finally clears the flag even if a control setter throws; otherwise later user
            // edits would never raise events.
            updating = true;
            try
            {
                chkShare.Enabled = libraryLoaded;
                // CheckedChanged still fires here, but the handler sees updating and stays silent.
                chkShare.Checked = sharingOn;
                txtName.Text = friendlyName;
            }
            finally
            {
                updating = false;
            }
            // Runs after updating is cleared, which is harmless because it only sets Enabled and a
            // label's text.
            UpdateDisplay(sharingOn, friendlyName);
        }

        /// <summary>
        /// Shows whether, and under which name, the library is shared.
        /// </summary>
        public void UpdateDisplay(bool sharingOn, string friendlyName)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<bool, string>(UpdateDisplay), sharingOn, friendlyName);
                return;
            }
            txtName.Enabled = sharingOn;
            // For example, sharingOn true with "Den" shows: Your library is shared on the network
            // as "Den".
            lblStatus.Text = sharingOn
                ? string.Format(CultureInfo.CurrentUICulture, "Your library is shared on the network as \"{0}\".", friendlyName)
                : "Your library is not shared.";
        }

        /// <summary>
        /// Null or empty clears the message.
        /// </summary>
        public void SetErrorMessage(string message)
        {
            lblError.Text = message ?? string.Empty;
            // Only null or "" hides the label; a message of spaces is still shown.
            lblError.Visible = !string.IsNullOrEmpty(message);
        }

        private void chkShare_CheckedChanged(object sender, EventArgs e)
        {
            // Handlers read IsSharingOn for the new value.
            if (!updating)
                UPnPSharingChanged(this, EventArgs.Empty);
        }

        private void txtName_TextChanged(object sender, EventArgs e)
        {
            // TextChanged fires on every change, so typing raises one event per keystroke, up to
            // the 64-character limit.
            if (!updating)
                LibraryNameChanged(this, EventArgs.Empty);
        }

        #region Component Designer generated code

        /// <summary>
        /// chkShare starts disabled until UpdateDisplay reports libraryLoaded. The last row takes
        /// all spare height so the rows above stay at the top.
        /// </summary>
        private void InitializeComponent()
        {
            pnlContent = new TableLayoutPanel();
            chkShare = new CheckBox();
            lblName = new Label();
            txtName = new TextBox();
            lblStatus = new Label();
            lblError = new Label();
            pnlContent.SuspendLayout();
            SuspendLayout();
            // 
            // pnlContent
            // 
            pnlContent.ColumnCount = 2;
            pnlContent.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            pnlContent.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlContent.Controls.Add(chkShare, 0, 0);
            pnlContent.Controls.Add(lblName, 0, 1);
            pnlContent.Controls.Add(txtName, 1, 1);
            pnlContent.Controls.Add(lblStatus, 0, 2);
            pnlContent.Controls.Add(lblError, 0, 3);
            pnlContent.SetColumnSpan(chkShare, 2);
            pnlContent.SetColumnSpan(lblStatus, 2);
            pnlContent.SetColumnSpan(lblError, 2);
            pnlContent.Dock = DockStyle.Fill;
            pnlContent.Name = "pnlContent";
            pnlContent.Padding = new Padding(10);
            pnlContent.RowCount = 5;
            pnlContent.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            pnlContent.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            pnlContent.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            pnlContent.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            pnlContent.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            pnlContent.TabIndex = 0;
            // 
            // chkShare
            // 
            chkShare.AutoSize = true;
            chkShare.Enabled = false;
            chkShare.Margin = new Padding(3, 3, 3, 10);
            chkShare.Name = "chkShare";
            chkShare.TabIndex = 0;
            chkShare.Text = "Share my library with other devices on my home network";
            chkShare.UseVisualStyleBackColor = true;
            chkShare.CheckedChanged += chkShare_CheckedChanged;
            // 
            // lblName
            // 
            lblName.Anchor = AnchorStyles.Left;
            lblName.AutoSize = true;
            lblName.Name = "lblName";
            lblName.Text = "Library name:";
            // 
            // txtName
            // 
            txtName.Dock = DockStyle.Fill;
            txtName.MaxLength = 64;
            txtName.Name = "txtName";
            txtName.TabIndex = 1;
            txtName.TextChanged += txtName_TextChanged;
            // 
            // lblStatus
            // 
            lblStatus.AutoSize = true;
            lblStatus.Margin = new Padding(3, 10, 3, 3);
            lblStatus.Name = "lblStatus";
            // 
            // lblError
            // 
            lblError.AutoSize = true;
            lblError.ForeColor = Color.Red;
            lblError.Name = "lblError";
            lblError.Visible = false;
            // 
            // UPnPPreferencesView
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(pnlContent);
            Name = "UPnPPreferencesView";
            Size = new Size(420, 200);
            pnlContent.ResumeLayout(false);
            pnlContent.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
