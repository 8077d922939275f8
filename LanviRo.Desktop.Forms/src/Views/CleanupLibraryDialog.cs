/*
 * Runs the library clean-up in a light box over the main form, as the progress view of an
 * asynchronous command. Show posts the light box onto the UI context. The form's Load event sets
 * lightBoxShown, and SetProgressText and ShowResults pump messages for up to two seconds waiting
 * for it. After the scan, ShowResults lists the affected folders, all ticked; Remove raises
 * Cleanup with the ticked folders, and CleanupDone ends the box as Left. Cancel, or Close from the
 * command, ends it as Right. The closed flag ensures a state is selected only once.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Desktop.Interfaces;
using LanviRo.Model.Implementation;
using Solbenex.Components.Common;

namespace LanviRo.Desktop.Views
{
    /// <summary>
    /// The light box of the library clean-up: it shows the scan's progress, then the folders that
    /// hold media whose files are gone, lets the user pick the folders to remove, and shows the
    /// removal until the command reports it is done.
    /// </summary>
    public class CleanupLibraryDialog : LightBoxDialog, IAsyncExecutorProgressView
    {
        /// <summary>
        /// Created on each Show, over the IMainFormView taken from the kernel.
        /// </summary>
        private LightBox lightBox;
        /// <summary>
        /// Set by the Load handler; WaitForLightBoxShown polls it before text or results are
        /// written.
        /// </summary>
        private bool lightBoxShown;
        /// <summary>
        /// Set once a state was selected, that is once the light box has ended.
        /// </summary>
        private bool closed;
        /// <summary>
        /// Set while the chosen folders are being removed; the right button then only asks to
        /// cancel and the box stays until CleanupDone.
        /// </summary>
        private bool deleting;

        private TableLayoutPanel pnlContent;
        private FlowLayoutPanel pnlBottom;
        private ProgressWheel progressWheel;
        private Label lblMessage;
        private CheckedListBox folderList;
        private ExtendedButton btnLeft;
        private ExtendedButton btnRight;

        public event EventHandler Cancel = delegate { };
        public event EventHandler<CleanupEventArgs> Cleanup = delegate { };

        public CleanupLibraryDialog()
        {
            InitializeComponent();
        }

        #region IAsyncExecutorProgressView Members

        public new void Show()
        {
            // Posted, so the executor is not held while the light box runs its modal loop.
            DTGlobals.Context.Post(delegate
                {
                    // During the scan only the right button, captioned Cancel, and the spinning
                    // wheel are shown.
                    btnLeft.Visible = false;
                    folderList.Visible = false;
                    ProgressWheel.ShowProgressWheel(progressWheel);
                    lightBox = new LightBox(DTInject.Kernel.Get<IMainFormView>());
                    // btnRight is passed to the light box alongside the dialog itself.
                    lightBox.ShowLightBox(this, null, btnRight);
                }, null);
        }

        /// <summary>
        /// Ends the light box if the command finished without reporting CleanupDone.
        /// </summary>
        public void Close()
        {
            // Invoke blocks the calling thread until the UI thread has run Close.
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)Close);
                return;
            }
            // Selecting Right happens only once the box has loaded and no state has been chosen
            // yet, so a late Close after Remove or Cancel does nothing.
            if (lightBoxShown && !closed)
            {
                SelectState(TriState.Right);
            }
        }

        public void SetProgressText(string text)
        {
            // If Load has not run within two seconds, the text is dropped rather than written.
            if (!WaitForLightBoxShown(2000))
            {
                return;
            }
            if (InvokeRequired)
            {
                Invoke(new Action<string>(SetProgressText), text);
                return;
            }
            lblMessage.Text = text;
        }

        #endregion

        /// <summary>
        /// Shows the scan's outcome. With orphans the folders are listed, all ticked, and the left
        /// button removes the ticked ones; without, the right button only dismisses.
        /// </summary>
        internal void ShowResults(string message, bool haveOrphans, FolderInfo[] folderInfos)
        {
            if (!WaitForLightBoxShown(2000))
            {
                return;
            }
            if (InvokeRequired)
            {
                // Marshals to the UI thread with a blocking Invoke, after the wait has already run
                // on the calling thread.
                Invoke(new Action<string, bool, FolderInfo[]>(ShowResults), message, haveOrphans, folderInfos);
                return;
            }
            // Closed by the user while the scan was finishing: the waiting command hears the
            // choice again, so it does not wait for a dialog that is gone.
            if (closed)
            {
                OnStateSelected(TriState.Right);
                return;
            }

            ProgressWheel.HideProgressWheel(progressWheel);
            lblMessage.Text = message;
            folderList.Items.Clear();
            // A null folder array takes the OK path even when haveOrphans is true. For example,
            // with true and three folders, three ticked items appear and Remove is shown, while
            // the right button keeps its Cancel caption.
            if (haveOrphans && folderInfos != null)
            {
                foreach (FolderInfo folderInfo in folderInfos)
                {
                    folderList.Items.Add(new FolderItem(folderInfo), true);
                }
                folderList.Visible = true;
                btnLeft.Visible = true;
            }
            else
            {
                btnRight.Text = Resources.OKCaption;
            }
        }

        /// <summary>
        /// Called from the notifier's thread with the file being removed.
        /// </summary>
        internal void ShowDeleting(string message)
        {
            // Quietly skips messages that arrive before the handle exists or after disposal;
            // BeginInvoke lets the notifier continue without waiting.
            if (IsDisposed || !IsHandleCreated)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string>(ShowDeleting), message);
                return;
            }
            lblMessage.Text = message;
        }

        internal void CleanupDone()
        {
            if (IsDisposed)
            {
                return;
            }
            if (InvokeRequired)
            {
                Invoke((MethodInvoker)CleanupDone);
                return;
            }
            // Ignored when a state was already chosen, for example by Cancel before the removal
            // started.
            if (!closed)
            {
                SelectState(TriState.Left);
            }
        }

        private void SelectState(TriState state)
        {
            // closed is set before OnStateSelected runs, so any Close or CleanupDone triggered
            // from there finds the box already ended.
            closed = true;
            ProgressWheel.HideProgressWheel(progressWheel);
            OnStateSelected(state);
        }

        private bool WaitForLightBoxShown(int timeoutMs)
        {
            // Uses wall-clock time and pumps the main form's messages, so Load can run while this
            // loop waits; the result is whether Load ran in time.
            DateTime timeout = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!lightBoxShown && DateTime.Now < timeout)
            {
                DTInject.Kernel.Get<IMainFormView>().DoEvents();
            }
            return lightBoxShown;
        }

        #region Event handlers

        private void btnLeft_Click(object sender, EventArgs e)
        {
            // Takes the ticked items in list order; if the user has unticked every folder, Cleanup
            // is raised with an empty list.
            var folderInfos = new List<FolderInfo>();
            foreach (FolderItem item in folderList.CheckedItems)
            {
                folderInfos.Add(item.FolderInfo);
            }

            // From here the right button only requests cancellation, the list is locked and Remove
            // is hidden, so Cleanup can be raised only once.
            deleting = true;
            btnLeft.Visible = false;
            folderList.Enabled = false;
            btnRight.Text = Resources.CancelCaption;
            ProgressWheel.ShowProgressWheel(progressWheel);
            lblMessage.Text = Resources.DeletingMedia;

            Cleanup(this, new CleanupEventArgs(folderInfos));
        }

        private void btnRight_Click(object sender, EventArgs e)
        {
            // Cancel is raised in every case, before the branch decides whether the box closes
            // now.
            Cancel(this, EventArgs.Empty);
            if (deleting)
            {
                // The removal stops at its next step and then reports CleanupDone.
                btnRight.Enabled = false;
            }
            else if (!closed)
            {
                SelectState(TriState.Right);
            }
        }

        private void CleanupLibraryDialog_Load(object sender, EventArgs e)
        {
            // Load signals that the light box has actually put the dialog on screen.
            lightBoxShown = true;
        }

        #endregion

        /// <summary>
        /// A folder in the list, shown with the number of its missing items.
        /// </summary>
        private sealed class FolderItem
        {
            public FolderItem(FolderInfo folderInfo)
            {
                FolderInfo = folderInfo;
            }

            public FolderInfo FolderInfo { get; private set; }

            public override string ToString()
            {
                // For example, a folder named Photos with 3 missing items is shown as "Photos
                // (3)".
                return string.Format(CultureInfo.CurrentUICulture, "{0} ({1})", FolderInfo.FolderName, FolderInfo.MediaCount);
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// The content goes onto the base class's pnlBackdrop at child index 0. The buttons flow
        /// right to left, so btnRight, added first, sits at the far right. The wheel has its own
        /// 40-pixel column beside the message.
        /// </summary>
        private void InitializeComponent()
        {
            pnlContent = new TableLayoutPanel();
            progressWheel = new ProgressWheel();
            lblMessage = new Label();
            folderList = new CheckedListBox();
            pnlBottom = new FlowLayoutPanel();
            btnRight = new ExtendedButton();
            btnLeft = new ExtendedButton();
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
            pnlContent.ColumnCount = 2;
            pnlContent.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 40F));
            pnlContent.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlContent.Controls.Add(progressWheel, 0, 0);
            pnlContent.Controls.Add(lblMessage, 1, 0);
            pnlContent.Controls.Add(folderList, 0, 1);
            pnlContent.Controls.Add(pnlBottom, 0, 2);
            pnlContent.SetColumnSpan(folderList, 2);
            pnlContent.SetColumnSpan(pnlBottom, 2);
            pnlContent.Dock = DockStyle.Fill;
            pnlContent.Name = "pnlContent";
            pnlContent.RowCount = 3;
            pnlContent.RowStyles.Add(new RowStyle(SizeType.Absolute, 44F));
            pnlContent.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            pnlContent.RowStyles.Add(new RowStyle(SizeType.Absolute, 46F));
            pnlContent.TabIndex = 1;
            // 
            // progressWheel
            // 
            progressWheel.Grayscale = true;
            progressWheel.Margin = new Padding(10, 12, 3, 3);
            progressWheel.Name = "progressWheel";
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
            lblMessage.TextAlign = ContentAlignment.MiddleLeft;
            lblMessage.UseMnemonic = false;
            // 
            // folderList
            // 
            folderList.CheckOnClick = true;
            folderList.Dock = DockStyle.Fill;
            folderList.IntegralHeight = false;
            folderList.Margin = new Padding(10, 0, 10, 0);
            folderList.Name = "folderList";
            folderList.TabIndex = 2;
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
            pnlBottom.TabIndex = 3;
            // 
            // btnRight
            // 
            btnRight.AutoSize = true;
            btnRight.Margin = new Padding(5, 10, 5, 10);
            btnRight.Name = "btnRight";
            btnRight.Size = new Size(75, 26);
            btnRight.TabIndex = 5;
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
            btnLeft.TabIndex = 4;
            btnLeft.Text = Resources.RemoveCaption;
            btnLeft.UseVisualStyleBackColor = true;
            btnLeft.Click += btnLeft_Click;
            // 
            // CleanupLibraryDialog
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.Transparent;
            Name = "CleanupLibraryDialog";
            Size = new Size(526, 280);
            Load += CleanupLibraryDialog_Load;
            pnlBottom.ResumeLayout(false);
            pnlBottom.PerformLayout();
            pnlContent.ResumeLayout(false);
            pnlBackdrop.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
