using System;
using System.Drawing;
using System.Windows.Forms;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Forms.Properties;

namespace LanviRo.Desktop.Views
{
    /// <summary>
    /// The music store sign-in dialog. Its controller changes the heading, the message, the
    /// action's caption and which parts show as the sign-in goes on; the action button raises
    /// Action and the cancel button Cancel.
    /// </summary>
    public class StoreAuthDialog : DTDialogBase
    {
        private TableLayoutPanel pnlContent;
        private Label lblTitle;
        private Label lblMessage;
        private TextBox txtLink;
        private CheckBox chkSaveToken;
        private FlowLayoutPanel pnlButtons;
        private ProgressWheel progressWheel;
        private Button btnAction;
        private Button btnCancel;

        public event EventHandler Action = delegate { };
        public event EventHandler Cancel = delegate { };

        public StoreAuthDialog()
        {
            InitializeComponent();
            DialogTitle = Resources.MusicStoreAuthDefaultTitle;
            DialogMessage = Resources.MusicStoreAuthDefaultMessage;
            ActionCaption = Resources.MusicStoreAuthDefaultAction;
            HasLinkField = false;
            ShowSaveTokenCheckbox = false;
            HasCancel = true;
        }

        /// <summary>
        /// The heading, which is also the window's title.
        /// </summary>
        public string DialogTitle
        {
            get { return lblTitle.Text; }
            set
            {
                lblTitle.Text = value;
                Title = value;
            }
        }

        public string DialogMessage
        {
            get { return lblMessage.Text; }
            set { lblMessage.Text = value; }
        }

        public string ActionCaption
        {
            get { return btnAction.Text; }
            set { btnAction.Text = value; }
        }

        /// <summary>
        /// Shows the sign-in link in a box the user can copy it from.
        /// </summary>
        public bool HasLinkField
        {
            get { return txtLink.Visible; }
            set { txtLink.Visible = value; }
        }

        public string Link
        {
            get { return txtLink.Text; }
            set { txtLink.Text = value; }
        }

        public bool ShowSaveTokenCheckbox
        {
            get { return chkSaveToken.Visible; }
            set { chkSaveToken.Visible = value; }
        }

        /// <summary>
        /// Whether the user wants to stay signed in on this computer.
        /// </summary>
        public bool SaveToken
        {
            get { return chkSaveToken.Checked; }
        }

        public bool HasCancel
        {
            get { return btnCancel.Visible; }
            set { btnCancel.Visible = value; }
        }

        /// <summary>
        /// The action waits while the wheel runs.
        /// </summary>
        public void ShowProgressWheel()
        {
            btnAction.Enabled = false;
            ProgressWheel.ShowProgressWheel(progressWheel);
        }

        public void HideProgressWheel()
        {
            ProgressWheel.HideProgressWheel(progressWheel);
            btnAction.Enabled = true;
        }

        private void btnAction_Click(object sender, EventArgs e)
        {
            Action(this, EventArgs.Empty);
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Cancel(this, EventArgs.Empty);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            pnlContent = new TableLayoutPanel();
            lblTitle = new Label();
            lblMessage = new Label();
            txtLink = new TextBox();
            chkSaveToken = new CheckBox();
            pnlButtons = new FlowLayoutPanel();
            btnCancel = new Button();
            btnAction = new Button();
            progressWheel = new ProgressWheel();
            pnlContent.SuspendLayout();
            pnlButtons.SuspendLayout();
            SuspendLayout();
            // 
            // pnlContent
            // 
            pnlContent.ColumnCount = 1;
            pnlContent.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlContent.Controls.Add(lblTitle, 0, 0);
            pnlContent.Controls.Add(lblMessage, 0, 1);
            pnlContent.Controls.Add(txtLink, 0, 2);
            pnlContent.Controls.Add(chkSaveToken, 0, 3);
            pnlContent.Controls.Add(pnlButtons, 0, 4);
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
            // lblTitle
            // 
            lblTitle.AutoSize = true;
            lblTitle.Font = new Font("Microsoft Sans Serif", 10F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblTitle.Margin = new Padding(3, 3, 3, 8);
            lblTitle.Name = "lblTitle";
            // 
            // lblMessage
            // 
            lblMessage.AutoSize = true;
            lblMessage.MaximumSize = new Size(380, 0);
            lblMessage.Margin = new Padding(3, 3, 3, 8);
            lblMessage.Name = "lblMessage";
            // 
            // txtLink
            // 
            txtLink.Dock = DockStyle.Fill;
            txtLink.Name = "txtLink";
            txtLink.ReadOnly = true;
            txtLink.TabIndex = 0;
            // 
            // chkSaveToken
            // 
            chkSaveToken.AutoSize = true;
            chkSaveToken.Checked = true;
            chkSaveToken.CheckState = CheckState.Checked;
            chkSaveToken.Name = "chkSaveToken";
            chkSaveToken.TabIndex = 1;
            chkSaveToken.Text = "Stay signed in on this computer";
            chkSaveToken.UseVisualStyleBackColor = true;
            // 
            // pnlButtons
            // 
            pnlButtons.Controls.Add(btnCancel);
            pnlButtons.Controls.Add(btnAction);
            pnlButtons.Controls.Add(progressWheel);
            pnlButtons.Dock = DockStyle.Fill;
            pnlButtons.FlowDirection = FlowDirection.RightToLeft;
            pnlButtons.Name = "pnlButtons";
            pnlButtons.TabIndex = 2;
            // 
            // btnCancel
            // 
            btnCancel.AutoSize = true;
            btnCancel.Name = "btnCancel";
            btnCancel.TabIndex = 4;
            btnCancel.Text = Resources.CancelCaption;
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // btnAction
            // 
            btnAction.AutoSize = true;
            btnAction.Name = "btnAction";
            btnAction.TabIndex = 3;
            btnAction.UseVisualStyleBackColor = true;
            btnAction.Click += btnAction_Click;
            // 
            // progressWheel
            // 
            progressWheel.Grayscale = true;
            progressWheel.Margin = new Padding(3, 5, 3, 3);
            progressWheel.Name = "progressWheel";
            progressWheel.Size = new Size(20, 20);
            progressWheel.Visible = false;
            // 
            // StoreAuthDialog
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(pnlContent);
            Name = "StoreAuthDialog";
            Size = new Size(420, 230);
            pnlButtons.ResumeLayout(false);
            pnlButtons.PerformLayout();
            pnlContent.ResumeLayout(false);
            pnlContent.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
