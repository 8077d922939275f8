/*
 * Lays out a one-column sign-in page and turns user input into Authenticate and HelpClick events;
 * it doesn't check the passcode itself. The listener reads the code with GetPasscode, calls
 * ShowSpinner while the check runs, and afterwards calls HideSpinner, shows or hides the status
 * line, and may clear the box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Forms.Properties;

namespace LanviRo.Desktop.Forms.Views
{
    /// <summary>
    /// The right-pane page where the user types the passcode a wireless device shows. Connect (or
    /// Enter in the box) raises Authenticate and the help link raises HelpClick; the controller
    /// drives the spinner and the status line, through BeginInvokeOnMainThread when it is on
    /// another thread.
    /// </summary>
    public class DeviceAuthenticationView : UserControl
    {
        private TableLayoutPanel pnlContent;
        private Label lblTitle;
        private Label lblInstructions;
        private Label lblPasscode;
        private TextBox txtPasscode;
        private FlowLayoutPanel pnlActions;
        private Button btnAuthenticate;
        private ProgressWheel progressWheel;
        private Label lblStatus;
        private LinkLabel lnkHelp;

        /// <summary>
        /// The empty delegates mean the events can be raised without a null check.
        /// </summary>
        public event EventHandler Authenticate = delegate { };
        public event EventHandler HelpClick = delegate { };

        public DeviceAuthenticationView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs the method on the UI thread: at once when already there (or before the control has
        /// a window), otherwise queued without waiting.
        /// </summary>
        public void BeginInvokeOnMainThread(MethodInvoker method)
        {
            if (InvokeRequired)
            {
                BeginInvoke(method);
            }
            else
            {
                method();
            }
        }

        public string GetPasscode()
        {
            return txtPasscode.Text;
        }

        public void ClearPasscode()
        {
            txtPasscode.Clear();
        }

        /// <summary>
        /// The spinner runs while a sign-in is under way; the passcode and the button wait for it.
        /// </summary>
        public void ShowSpinner()
        {
            txtPasscode.Enabled = false;
            // Disabling the button also makes the KeyDown handler ignore Enter, so a second
            // sign-in can't start while one is running.
            btnAuthenticate.Enabled = false;
            ProgressWheel.ShowProgressWheel(progressWheel);
        }

        public void HideSpinner()
        {
            ProgressWheel.HideProgressWheel(progressWheel);
            txtPasscode.Enabled = true;
            btnAuthenticate.Enabled = true;
        }

        /// <summary>
        /// Errors are shown in red, other messages in the normal text colour.
        /// </summary>
        public void ShowStatusMessage(string message, bool isError)
        {
            // The non-error colour is the same dark grey the title and instructions use.
            lblStatus.ForeColor = isError ? Color.Red : Color.FromArgb(64, 64, 64);
            lblStatus.Text = message;
            lblStatus.Visible = true;
        }

        /// <summary>
        /// Hides the status line whatever it held, an error or not.
        /// </summary>
        public void HideErrorMessage()
        {
            lblStatus.Text = string.Empty;
            lblStatus.Visible = false;
        }

        private void btnAuthenticate_Click(object sender, EventArgs e)
        {
            Authenticate(this, EventArgs.Empty);
        }

        private void txtPasscode_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter && btnAuthenticate.Enabled)
            {
                // Suppressing the key stops the Enter from also reaching the text box itself.
                e.SuppressKeyPress = true;
                Authenticate(this, EventArgs.Empty);
            }
        }

        private void lnkHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            HelpClick(this, EventArgs.Empty);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            pnlContent = new TableLayoutPanel();
            lblTitle = new Label();
            lblInstructions = new Label();
            lblPasscode = new Label();
            txtPasscode = new TextBox();
            pnlActions = new FlowLayoutPanel();
            btnAuthenticate = new Button();
            progressWheel = new ProgressWheel();
            lblStatus = new Label();
            lnkHelp = new LinkLabel();
            pnlContent.SuspendLayout();
            pnlActions.SuspendLayout();
            SuspendLayout();
            // 
            // pnlContent
            // 
            pnlContent.ColumnCount = 1;
            pnlContent.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlContent.Controls.Add(lblTitle, 0, 0);
            pnlContent.Controls.Add(lblInstructions, 0, 1);
            pnlContent.Controls.Add(lblPasscode, 0, 2);
            pnlContent.Controls.Add(txtPasscode, 0, 3);
            pnlContent.Controls.Add(pnlActions, 0, 4);
            pnlContent.Controls.Add(lblStatus, 0, 5);
            pnlContent.Controls.Add(lnkHelp, 0, 6);
            pnlContent.Dock = DockStyle.Fill;
            pnlContent.Name = "pnlContent";
            pnlContent.Padding = new Padding(30, 30, 30, 0);
            pnlContent.RowCount = 8;
            for (int row = 0; row < 7; row++)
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
            lblTitle.Text = Resources.AirSyncAddAirSyncDevice;
            // 
            // lblInstructions
            // 
            lblInstructions.AutoSize = true;
            lblInstructions.ForeColor = Color.FromArgb(64, 64, 64);
            lblInstructions.MaximumSize = new Size(450, 0);
            lblInstructions.Margin = new Padding(0, 0, 0, 15);
            lblInstructions.Name = "lblInstructions";
            lblInstructions.Text = "Enter the passcode your device shows to let it sync with this computer.";
            // 
            // lblPasscode
            // 
            lblPasscode.AutoSize = true;
            lblPasscode.Name = "lblPasscode";
            lblPasscode.Text = "Passcode";
            // 
            // txtPasscode
            // 
            txtPasscode.Margin = new Padding(0, 3, 0, 10);
            txtPasscode.Name = "txtPasscode";
            txtPasscode.Size = new Size(160, 20);
            txtPasscode.TabIndex = 0;
            txtPasscode.KeyDown += txtPasscode_KeyDown;
            // 
            // pnlActions
            // 
            pnlActions.AutoSize = true;
            pnlActions.Controls.Add(btnAuthenticate);
            pnlActions.Controls.Add(progressWheel);
            pnlActions.Margin = new Padding(0);
            pnlActions.Name = "pnlActions";
            pnlActions.TabIndex = 1;
            // 
            // btnAuthenticate
            // 
            btnAuthenticate.AutoSize = true;
            btnAuthenticate.Margin = new Padding(0, 0, 10, 0);
            btnAuthenticate.Name = "btnAuthenticate";
            btnAuthenticate.TabIndex = 1;
            btnAuthenticate.Text = Resources.LogIn;
            btnAuthenticate.UseVisualStyleBackColor = true;
            btnAuthenticate.Click += btnAuthenticate_Click;
            // 
            // progressWheel
            // 
            progressWheel.Grayscale = true;
            progressWheel.Margin = new Padding(0, 2, 0, 0);
            progressWheel.Name = "progressWheel";
            progressWheel.Visible = false;
            progressWheel.Size = new Size(20, 20);
            // 
            // lblStatus
            // 
            lblStatus.AutoSize = true;
            lblStatus.MaximumSize = new Size(450, 0);
            lblStatus.Margin = new Padding(0, 10, 0, 10);
            lblStatus.Name = "lblStatus";
            lblStatus.Visible = false;
            // 
            // lnkHelp
            // 
            lnkHelp.AutoSize = true;
            lnkHelp.LinkColor = Color.SteelBlue;
            lnkHelp.Name = "lnkHelp";
            lnkHelp.TabIndex = 2;
            lnkHelp.TabStop = true;
            lnkHelp.Text = Resources.HelpCaption;
            lnkHelp.LinkClicked += lnkHelp_LinkClicked;
            // 
            // DeviceAuthenticationView
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.White;
            Controls.Add(pnlContent);
            Dock = DockStyle.Fill;
            Name = "DeviceAuthenticationView";
            Size = new Size(600, 400);
            pnlActions.ResumeLayout(false);
            pnlActions.PerformLayout();
            pnlContent.ResumeLayout(false);
            pnlContent.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
