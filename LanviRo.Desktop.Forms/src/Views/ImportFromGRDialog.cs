/*
 * A three-step light box driven by a controller. In every step the left button raises Action with
 * whatever is in the email and password boxes, and the right button raises Cancel.
 * ShowSubscriptions swaps the credential fields for a checked list, ShowImportResult leaves only
 * the message, and Close ends the box. Every public update except GetSelectedSubscriptions goes
 * through OnUiThread, so calls from worker threads are queued to the UI thread and the caller does
 * not wait.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Desktop.Interfaces;
using Solbenex.Repository;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// The light box that imports podcast subscriptions from a feed-reader account: first it asks
    /// for the account, then it lists the account's subscriptions to pick from, and last it shows
    /// the outcome. The left button raises Action in each step, the right one Cancel. Its
    /// controller calls it from worker threads, so each update is passed to the UI thread. It
    /// lives in this assembly because it reports the desktop's credential event, and in this
    /// namespace because its controller looks for it beside LightBoxDialog.
    /// </summary>
    public class ImportFromGRDialog : LightBoxDialog
    {
        /// <summary>
        /// Read and set only inside the queued Close delegate, which runs on the UI thread.
        /// Repeated Close calls therefore end the box at most once.
        /// </summary>
        private bool closed;

        private TableLayoutPanel pnlContent;
        private Label lblMessage;
        private ProgressWheel progressWheel;
        private TableLayoutPanel pnlCredentials;
        private Label lblEmail;
        private TextBox txtEmail;
        private Label lblPassword;
        private TextBox txtPassword;
        private CheckedListBox subscriptionList;
        private FlowLayoutPanel pnlBottom;
        public ExtendedButton btnLeft;
        public ExtendedButton btnRight;

        /// <summary>
        /// Empty delegates let both events be raised without a null check.
        /// </summary>
        public event EventHandler<ImportCredentialsEventArgs> Action = delegate { };
        public event EventHandler Cancel = delegate { };

        public ImportFromGRDialog()
        {
            InitializeComponent();
            Title = Resources.ImportGRMenuCaption;
        }

        /// <summary>
        /// Disables the left button and the inputs while work runs, so Action cannot be raised
        /// twice. The right button is left as it is.
        /// </summary>
        public void ShowProgressWheel()
        {
            OnUiThread(delegate
                {
                    btnLeft.Enabled = false;
                    pnlCredentials.Enabled = false;
                    subscriptionList.Enabled = false;
                    ProgressWheel.ShowProgressWheel(progressWheel);
                });
        }

        /// <summary>
        /// Re-enables all three controls unconditionally, including any that are currently hidden.
        /// </summary>
        public void HideProgressWheel()
        {
            OnUiThread(delegate
                {
                    btnLeft.Enabled = true;
                    pnlCredentials.Enabled = true;
                    subscriptionList.Enabled = true;
                    ProgressWheel.HideProgressWheel(progressWheel);
                });
        }

        /// <summary>
        /// Lists the account's subscriptions, all ticked; the left button then subscribes to the
        /// ticked ones.
        /// </summary>
        public void ShowSubscriptions(IList<IPodcast> subscriptions)
        {
            // When called from a worker, the list is enumerated later on the UI thread. Changes
            // the caller makes after this call are therefore what gets shown.
            OnUiThread(delegate
                {
                    pnlCredentials.Visible = false;
                    subscriptionList.Items.Clear();
                    foreach (IPodcast podcast in subscriptions)
                    {
                        // The true argument ticks each item, so every subscription starts
                        // selected.
                        subscriptionList.Items.Add(new SubscriptionItem(podcast), true);
                    }
                    subscriptionList.Visible = true;
                    lblMessage.Text = Resources.ImportDialogCaption;
                    btnLeft.Text = Resources.SubscribeMenuCaption;
                });
        }

        /// <summary>
        /// Read on the UI thread when the user confirms the list.
        /// </summary>
        public ICollection<IPodcast> GetSelectedSubscriptions()
        {
            var selected = new List<IPodcast>();
            // This method is not marshalled, so it must run on the UI thread. The cast holds
            // because ShowSubscriptions adds only SubscriptionItem objects. With nothing ticked,
            // it returns an empty list.
            foreach (SubscriptionItem item in subscriptionList.CheckedItems)
            {
                selected.Add(item.Podcast);
            }
            return selected;
        }

        /// <summary>
        /// The last step: only the message stays, and the right button closes the box.
        /// </summary>
        public void ShowImportResult(string message)
        {
            OnUiThread(delegate
                {
                    // Hides the wheel directly rather than through HideProgressWheel, which would
                    // re-enable controls that this step hides anyway.
                    ProgressWheel.HideProgressWheel(progressWheel);
                    pnlCredentials.Visible = false;
                    subscriptionList.Visible = false;
                    btnLeft.Visible = false;
                    btnRight.Enabled = true;
                    lblMessage.Text = message;
                });
        }

        /// <summary>
        /// Ends the light box.
        /// </summary>
        public void Close()
        {
            OnUiThread(delegate
                {
                    if (!closed)
                    {
                        closed = true;
                        // Ends the box by reporting the right-hand choice to the base class. This
                        // is the same outcome whether the user cancelled or the import finished.
                        OnStateSelected(TriState.Right);
                    }
                });
        }

        /// <summary>
        /// From a worker thread, BeginInvoke queues the delegate and returns at once. On the UI
        /// thread, the delegate runs before this method returns.
        /// </summary>
        private void OnUiThread(MethodInvoker method)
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

        private void btnLeft_Click(object sender, EventArgs e)
        {
            // The text boxes are read at click time. Action is raised in every step, so the
            // handler must know which step the box is in.
            Action(this, new ImportCredentialsEventArgs(txtEmail.Text, txtPassword.Text));
        }

        private void btnRight_Click(object sender, EventArgs e)
        {
            Cancel(this, EventArgs.Empty);
        }

        /// <summary>
        /// A subscription in the list, shown by its name.
        /// </summary>
        private sealed class SubscriptionItem
        {
            public SubscriptionItem(IPodcast podcast)
            {
                Podcast = podcast;
            }

            public IPodcast Podcast { get; private set; }

            public override string ToString()
            {
                // Falls back to the Url when the name is null or empty, so nameless feeds still
                // show some text in the list.
                return string.IsNullOrEmpty(Podcast.Name) ? Podcast.Url : Podcast.Name;
            }
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            pnlContent = new TableLayoutPanel();
            progressWheel = new ProgressWheel();
            lblMessage = new Label();
            pnlCredentials = new TableLayoutPanel();
            lblEmail = new Label();
            txtEmail = new TextBox();
            lblPassword = new Label();
            txtPassword = new TextBox();
            subscriptionList = new CheckedListBox();
            pnlBottom = new FlowLayoutPanel();
            btnRight = new ExtendedButton();
            btnLeft = new ExtendedButton();
            pnlBackdrop.SuspendLayout();
            pnlContent.SuspendLayout();
            pnlCredentials.SuspendLayout();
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
            pnlContent.ColumnCount = 2;
            pnlContent.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 40F));
            pnlContent.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlContent.Controls.Add(progressWheel, 0, 0);
            pnlContent.Controls.Add(lblMessage, 1, 0);
            pnlContent.Controls.Add(pnlCredentials, 0, 1);
            pnlContent.Controls.Add(subscriptionList, 0, 2);
            pnlContent.Controls.Add(pnlBottom, 0, 3);
            pnlContent.SetColumnSpan(pnlCredentials, 2);
            pnlContent.SetColumnSpan(subscriptionList, 2);
            pnlContent.SetColumnSpan(pnlBottom, 2);
            pnlContent.Dock = DockStyle.Fill;
            pnlContent.Name = "pnlContent";
            pnlContent.RowCount = 4;
            pnlContent.RowStyles.Add(new RowStyle(SizeType.Absolute, 44F));
            pnlContent.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            pnlContent.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            pnlContent.RowStyles.Add(new RowStyle(SizeType.Absolute, 46F));
            pnlContent.TabIndex = 1;
            // 
            // progressWheel
            // 
            progressWheel.Grayscale = true;
            progressWheel.Margin = new Padding(10, 12, 3, 3);
            progressWheel.Name = "progressWheel";
            progressWheel.Visible = false;
            progressWheel.Size = new Size(20, 20);
            progressWheel.TabIndex = 0;
            // 
            // lblMessage
            // 
            lblMessage.Dock = DockStyle.Fill;
            lblMessage.ForeColor = Color.FromArgb(64, 64, 64);
            lblMessage.Margin = new Padding(5, 0, 10, 0);
            lblMessage.Name = "lblMessage";
            lblMessage.TabIndex = 1;
            lblMessage.Text = Resources.ImportGRMenuCaption;
            lblMessage.TextAlign = ContentAlignment.MiddleLeft;
            lblMessage.UseMnemonic = false;
            // 
            // pnlCredentials
            // 
            pnlCredentials.AutoSize = true;
            pnlCredentials.ColumnCount = 2;
            pnlCredentials.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 120F));
            pnlCredentials.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlCredentials.Controls.Add(lblEmail, 0, 0);
            pnlCredentials.Controls.Add(txtEmail, 1, 0);
            pnlCredentials.Controls.Add(lblPassword, 0, 1);
            pnlCredentials.Controls.Add(txtPassword, 1, 1);
            pnlCredentials.Dock = DockStyle.Fill;
            pnlCredentials.Margin = new Padding(10, 0, 10, 0);
            pnlCredentials.Name = "pnlCredentials";
            pnlCredentials.RowCount = 2;
            pnlCredentials.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            pnlCredentials.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            pnlCredentials.TabIndex = 2;
            // 
            // lblEmail
            // 
            lblEmail.Anchor = AnchorStyles.Left;
            lblEmail.AutoSize = true;
            lblEmail.Name = "lblEmail";
            lblEmail.Text = Resources.EmailAddress;
            // 
            // txtEmail
            // 
            txtEmail.Dock = DockStyle.Fill;
            txtEmail.Name = "txtEmail";
            txtEmail.TabIndex = 0;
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
            // subscriptionList
            // 
            subscriptionList.CheckOnClick = true;
            subscriptionList.Dock = DockStyle.Fill;
            subscriptionList.IntegralHeight = false;
            subscriptionList.Margin = new Padding(10, 0, 10, 0);
            subscriptionList.Name = "subscriptionList";
            subscriptionList.TabIndex = 3;
            subscriptionList.Visible = false;
            // 
            // pnlBottom
            // 
            pnlBottom.BackColor = Color.Transparent;
            pnlBottom.Controls.Add(btnRight);
            pnlBottom.Controls.Add(btnLeft);
            pnlBottom.Dock = DockStyle.Fill;
            pnlBottom.FlowDirection = FlowDirection.RightToLeft;
            pnlBottom.Name = "pnlBottom";
            pnlBottom.Padding = new Padding(0, 0, 5, 0);
            pnlBottom.TabIndex = 4;
            // 
            // btnRight
            // 
            btnRight.AutoSize = true;
            btnRight.Margin = new Padding(5, 10, 5, 10);
            btnRight.Name = "btnRight";
            btnRight.Size = new Size(75, 26);
            btnRight.TabIndex = 6;
            btnRight.Text = Resources.CancelCaption;
            btnRight.UseVisualStyleBackColor = true;
            btnRight.Click += btnRight_Click;
            // 
            // btnLeft
            // 
            btnLeft.AutoSize = true;
            btnLeft.Margin = new Padding(5, 10, 5, 10);
            btnLeft.Name = "btnLeft";
            btnLeft.Size = new Size(75, 26);
            btnLeft.TabIndex = 5;
            btnLeft.Text = Resources.ImportMenuCaption;
            btnLeft.UseVisualStyleBackColor = true;
            btnLeft.Click += btnLeft_Click;
            // 
            // ImportFromGRDialog
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.Transparent;
            Name = "ImportFromGRDialog";
            Size = new Size(526, 300);
            pnlBottom.ResumeLayout(false);
            pnlBottom.PerformLayout();
            pnlCredentials.ResumeLayout(false);
            pnlCredentials.PerformLayout();
            pnlContent.ResumeLayout(false);
            pnlContent.PerformLayout();
            pnlBackdrop.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
