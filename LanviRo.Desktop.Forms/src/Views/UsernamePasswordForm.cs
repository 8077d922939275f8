/*
 * Collects a user name and password for a service. The three-argument constructor fills the icon,
 * title and instructions after the parameterless one builds the controls. Callers read Username
 * and Password from the text boxes. The two links only raise events, and their handlers do not
 * close the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LanviRo.Desktop.Forms.Properties;

namespace LanviRo.Desktop.Views
{
    /// <summary>
    /// The sign-in dialog of a publishing service: the service's icon and instructions, a user
    /// name and a password. OK closes it with an accepting result; the two links raise
    /// CreateAccount and ForgotPassword.
    /// </summary>
    public class UsernamePasswordForm : DTDialogBase
    {
        private TableLayoutPanel pnlContent;
        private PictureBox picIcon;
        private Label lblInstructions;
        private Label lblUsername;
        private TextBox txtUsername;
        private Label lblPassword;
        private TextBox txtPassword;
        private LinkLabel lnkCreateAccount;
        private LinkLabel lnkForgotPassword;
        private FlowLayoutPanel pnlButtons;
        private Button btnOK;
        private Button btnCancel;

        public event EventHandler CreateAccount = delegate { };
        public event EventHandler ForgotPassword = delegate { };

        public UsernamePasswordForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// this() must run first so the picture box and label exist before they are assigned.
        /// </summary>
        public UsernamePasswordForm(Image icon, string title, string instructions)
            : this()
        {
            Title = title;
            picIcon.Image = icon;
            lblInstructions.Text = instructions;
        }

        public string Username
        {
            get { return txtUsername.Text; }
        }

        public string Password
        {
            get { return txtPassword.Text; }
        }

        public override void SetFocusPostLoad()
        {
            // Setting ActiveControl as well as calling Focus puts the caret in the user name box
            // even if Focus has no effect before the window is shown.
            ActiveControl = txtUsername;
            txtUsername.Focus();
        }

        private void lnkCreateAccount_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            CreateAccount(this, EventArgs.Empty);
        }

        private void lnkForgotPassword_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ForgotPassword(this, EventArgs.Empty);
        }

        #region Component Designer generated code

        /// <summary>
        /// The button panel flows right to left, so btnCancel, added first, sits at the right edge
        /// with btnOK to its left. Enter presses btnOK and Escape presses btnCancel.
        /// </summary>
        private void InitializeComponent()
        {
            pnlContent = new TableLayoutPanel();
            picIcon = new PictureBox();
            lblInstructions = new Label();
            lblUsername = new Label();
            txtUsername = new TextBox();
            lblPassword = new Label();
            txtPassword = new TextBox();
            lnkCreateAccount = new LinkLabel();
            lnkForgotPassword = new LinkLabel();
            pnlButtons = new FlowLayoutPanel();
            btnOK = new Button();
            btnCancel = new Button();
            pnlContent.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)picIcon).BeginInit();
            pnlButtons.SuspendLayout();
            SuspendLayout();
            // 
            // pnlContent
            // 
            pnlContent.ColumnCount = 2;
            pnlContent.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 100F));
            pnlContent.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlContent.Controls.Add(picIcon, 0, 0);
            pnlContent.Controls.Add(lblInstructions, 1, 0);
            pnlContent.Controls.Add(lblUsername, 0, 1);
            pnlContent.Controls.Add(txtUsername, 1, 1);
            pnlContent.Controls.Add(lblPassword, 0, 2);
            pnlContent.Controls.Add(txtPassword, 1, 2);
            pnlContent.Controls.Add(lnkCreateAccount, 1, 3);
            pnlContent.Controls.Add(lnkForgotPassword, 1, 4);
            pnlContent.Controls.Add(pnlButtons, 0, 5);
            pnlContent.SetColumnSpan(pnlButtons, 2);
            pnlContent.Dock = DockStyle.Fill;
            pnlContent.Name = "pnlContent";
            pnlContent.Padding = new Padding(10);
            pnlContent.RowCount = 6;
            pnlContent.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            pnlContent.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            pnlContent.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            pnlContent.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            pnlContent.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            pnlContent.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            pnlContent.TabIndex = 0;
            // 
            // picIcon
            // 
            picIcon.Margin = new Padding(3, 3, 3, 10);
            picIcon.Name = "picIcon";
            picIcon.Size = new Size(48, 48);
            picIcon.SizeMode = PictureBoxSizeMode.Zoom;
            picIcon.TabStop = false;
            // 
            // lblInstructions
            // 
            lblInstructions.AutoSize = true;
            lblInstructions.MaximumSize = new Size(280, 0);
            lblInstructions.Margin = new Padding(3, 3, 3, 10);
            lblInstructions.Name = "lblInstructions";
            // 
            // lblUsername
            // 
            lblUsername.Anchor = AnchorStyles.Left;
            lblUsername.AutoSize = true;
            lblUsername.Name = "lblUsername";
            lblUsername.Text = "User name";
            // 
            // txtUsername
            // 
            txtUsername.Dock = DockStyle.Fill;
            txtUsername.Name = "txtUsername";
            txtUsername.TabIndex = 0;
            // 
            // lblPassword
            // 
            lblPassword.Anchor = AnchorStyles.Left;
            lblPassword.AutoSize = true;
            lblPassword.Name = "lblPassword";
            lblPassword.Text = Resources.PasswordCaption;
            // 
            // txtPassword
            // 
            txtPassword.Dock = DockStyle.Fill;
            txtPassword.Name = "txtPassword";
            txtPassword.TabIndex = 1;
            txtPassword.UseSystemPasswordChar = true;
            // 
            // lnkCreateAccount
            // 
            lnkCreateAccount.AutoSize = true;
            lnkCreateAccount.Margin = new Padding(3, 8, 3, 3);
            lnkCreateAccount.Name = "lnkCreateAccount";
            lnkCreateAccount.TabIndex = 2;
            lnkCreateAccount.TabStop = true;
            lnkCreateAccount.Text = "Create an account";
            lnkCreateAccount.LinkClicked += lnkCreateAccount_LinkClicked;
            // 
            // lnkForgotPassword
            // 
            lnkForgotPassword.AutoSize = true;
            lnkForgotPassword.Name = "lnkForgotPassword";
            lnkForgotPassword.TabIndex = 3;
            lnkForgotPassword.TabStop = true;
            lnkForgotPassword.Text = "Forgot your password?";
            lnkForgotPassword.LinkClicked += lnkForgotPassword_LinkClicked;
            // 
            // pnlButtons
            // 
            pnlButtons.Controls.Add(btnCancel);
            pnlButtons.Controls.Add(btnOK);
            pnlButtons.Dock = DockStyle.Fill;
            pnlButtons.FlowDirection = FlowDirection.RightToLeft;
            pnlButtons.Name = "pnlButtons";
            pnlButtons.TabIndex = 4;
            // 
            // btnOK
            // 
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(75, 23);
            btnOK.TabIndex = 4;
            btnOK.Text = Resources.LogIn;
            btnOK.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 23);
            btnCancel.TabIndex = 5;
            btnCancel.Text = Resources.CancelCaption;
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // UsernamePasswordForm
            // 
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(pnlContent);
            Name = "UsernamePasswordForm";
            Size = new Size(420, 260);
            pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)picIcon).EndInit();
            pnlContent.ResumeLayout(false);
            pnlContent.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
