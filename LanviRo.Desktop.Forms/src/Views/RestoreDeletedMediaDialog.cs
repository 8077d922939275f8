/*
 * Shows a light-box dialog that reports progress, then the result of a deleted-media check with an
 * optional restore, and then restore progress. Show posts the light box's creation to
 * DTGlobals.Context. SetProgressText and ShowResults first wait for the Load handler to set
 * lightBoxShown, then marshal onto the control's thread with Invoke. The buttons raise Cancel or
 * Restore to listeners, and the dialog hands its outcome on through OnStateSelected, with
 * TriState.Left from RestoreDone and TriState.Right from the right button.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Desktop.Interfaces;
using Solbenex.Components.Common;

namespace LanviRo.Desktop.Views {
    public class RestoreDeletedMediaDialog : LightBoxDialog, IAsyncExecutorProgressView {
        private LightBox lightBox;
        /// <summary>
        /// Set only by the Load handler and never reset, so once the dialog has loaded every later
        /// wait returns at once.
        /// </summary>
        private bool lightBoxShown;
        private IContainer components;
        private ExtendedTableLayoutPanel pnlContent;
        private ExtendedTableLayoutPanel pnlBottom;
        private ExtendedTableLayoutPanel contentTableLayoutPanel;
        private ExtendedButton btnRight;
        private ExtendedButton btnLeft;
        private Label lblMessage;
        private ProgressWheel progressWheel;

        /// <summary>
        /// Empty default handlers let the events be raised with no subscribers.
        /// </summary>
        public event EventHandler Cancel = delegate { };
        /// <summary>
        /// Raised only by btnLeft; the dialog changes none of its own controls here, so its
        /// restoring look comes from a separate ShowRestoring call.
        /// </summary>
        public event EventHandler Restore = delegate { };

        public RestoreDeletedMediaDialog() {
            InitializeComponent();
        }

        #region IAsyncExecutorProgressView Members

        public void Show() {
            // Posts to DTGlobals.Context so the light box is built on that context's thread. The
            // restore button stays hidden until ShowResults reports media to restore.
            DTGlobals.Context.Post(delegate(object d) {
                btnLeft.Visible = false;
                ProgressWheel.ShowProgressWheel(progressWheel);
                // A new LightBox is built over the main form on each Show call, replacing any
                // earlier reference.
                lightBox = new LightBox(DTInject.Kernel.Get<IMainFormView>());
                lightBox.ShowLightBox(this, null, btnRight);
            }, null);
        }

        public void Close() {}

        public void SetProgressText(string text) {
            // Waits up to 2000 ms for the dialog to load before touching its controls.
            if (!WaitForLightBoxShown(2000)) {
                return;
            }

            if (InvokeRequired) {
                // Re-enters this method on the control's thread.
                Invoke(new SetProgressTextDelegate(SetProgressText), new object[] {text});
            } else {
                lblMessage.Text = text;
            }
        }

        /// <summary>
        /// With anyMediaToRestore true, Restore appears beside a right button still reading Cancel;
        /// with false, only an OK button remains.
        /// </summary>
        internal void ShowResults(string message, bool anyMediaToRestore) {
            if (!WaitForLightBoxShown(2000)) {
                return;
            }

            if (InvokeRequired) {
                Invoke(new ShowResultsDelegate(ShowResults), new object[] {message, anyMediaToRestore});
            } else {
                lblMessage.Text = message;
                ProgressWheel.HideProgressWheel(progressWheel);
                if (anyMediaToRestore) {
                    btnLeft.Visible = true;
                } else {
                    // With nothing to restore, the restore button stays hidden and the right
                    // button only dismisses.
                    btnRight.Text = Resources.OKCaption;
                }
            }
        }

        /// <summary>
        /// Pumps the main form's message loop until the Load handler sets lightBoxShown or
        /// timeoutMs passes. Returns false on timeout, and callers then drop their update.
        /// </summary>
        private bool WaitForLightBoxShown(int timeoutMs) {
            // Uses wall-clock time, so for timeoutMs 2000 the loop runs until two seconds after
            // the call.
            DateTime timeout = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!lightBoxShown && DateTime.Now < timeout) {
                // Pumping messages here lets Load run even when the caller is on the UI thread;
                // the loop spins without sleeping.
                DTInject.Kernel.Get<IMainFormView>().DoEvents();
            }
            return lightBoxShown;
        }

        /// <summary>
        /// Unlike SetProgressText and ShowResults, this does not wait for lightBoxShown before
        /// acting.
        /// </summary>
        public void RestoreDone() {
            if (InvokeRequired) {
                Invoke((MethodInvoker) RestoreDone);
            } else {
                // TriState.Left tells this outcome apart from the right button's TriState.Right.
                OnStateSelected(TriState.Left);
            }
        }

        /// <summary>
        /// Puts the dialog back into a busy state: it hides Restore, makes the right button an
        /// enabled Cancel again and restarts the wheel.
        /// </summary>
        public void ShowRestoring() {
            if (InvokeRequired) {
                Invoke((MethodInvoker) ShowRestoring);
            } else {
                btnLeft.Visible = false;
                btnRight.Enabled = true;
                btnRight.Text = Resources.CancelCaption;
                ProgressWheel.ShowProgressWheel(progressWheel);
                lblMessage.Text = Resources.RestoringMedia;
            }
        }
        #endregion

        #region Event handlers
        /// <summary>
        /// The right button reads either Cancel or OK, and both captions take this path, so
        /// listeners receive Cancel even after a plain OK.
        /// </summary>
        private void btnRight_Click(object sender, EventArgs e) {
            // Cancel is raised before the TriState.Right selection, so listeners see it first.
            Cancel(this, EventArgs.Empty);
            OnStateSelected(TriState.Right);
        }

        private void btnLeft_Click(object sender, EventArgs e) {
            Restore(this, EventArgs.Empty);
        }

        private void RestoreDeletedMediaDialog_Load(object sender, EventArgs e) {
            // Marks the dialog as loaded so that WaitForLightBoxShown stops waiting.
            lightBoxShown = true;
        }

        /// <summary>
        /// Disposes the designer's component container only when called from Dispose, not from a
        /// finalizer.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            pnlContent = new ExtendedTableLayoutPanel();
            contentTableLayoutPanel = new ExtendedTableLayoutPanel();
            lblMessage = new Label();
            progressWheel = new ProgressWheel();
            pnlBottom = new ExtendedTableLayoutPanel();
            btnRight = new ExtendedButton();
            btnLeft = new ExtendedButton();
            pnlBackdrop.SuspendLayout();
            pnlContent.SuspendLayout();
            contentTableLayoutPanel.SuspendLayout();
            pnlBottom.SuspendLayout();
            SuspendLayout();
            // 
            // pnlBackdrop
            // 
            pnlBackdrop.AutoSize = true;
            pnlBackdrop.Controls.Add(pnlContent);
            pnlBackdrop.Size = new Size(526, 138);
            pnlBackdrop.Controls.SetChildIndex(pnlContent, 0);
            // 
            // pnlContent
            // 
            pnlContent.Anchor = ((AnchorStyles) (((AnchorStyles.Top | AnchorStyles.Left) 
                | AnchorStyles.Right)));
            pnlContent.AutoSize = true;
            pnlContent.ColumnCount = 1;
            pnlContent.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlContent.Controls.Add(contentTableLayoutPanel, 0, 0);
            pnlContent.Controls.Add(pnlBottom, 0, 1);
            pnlContent.Location = new Point(0, 32);
            pnlContent.Margin = new Padding(0);
            pnlContent.Name = "pnlContent";
            pnlContent.RowCount = 2;
            pnlContent.RowStyles.Add(new RowStyle());
            pnlContent.RowStyles.Add(new RowStyle());
            pnlContent.Size = new Size(526, 106);
            pnlContent.TabIndex = 1;
            // 
            // contentTableLayoutPanel
            // 
            contentTableLayoutPanel.Anchor = ((AnchorStyles) (((AnchorStyles.Top | AnchorStyles.Bottom) 
                | (AnchorStyles.Left | AnchorStyles.Right))));
            contentTableLayoutPanel.AutoSize = true;
            contentTableLayoutPanel.ColumnCount = 2;
            contentTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 40F));
            contentTableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            contentTableLayoutPanel.Controls.Add(lblMessage, 1, 0);
            contentTableLayoutPanel.Controls.Add(progressWheel, 0, 0);
            contentTableLayoutPanel.Location = new Point(0, 0);
            contentTableLayoutPanel.Margin = new Padding(0, 0, 0, 10);
            contentTableLayoutPanel.Name = "contentTableLayoutPanel";
            contentTableLayoutPanel.RowCount = 1;
            contentTableLayoutPanel.RowStyles.Add(new RowStyle());
            contentTableLayoutPanel.Size = new Size(526, 33);
            contentTableLayoutPanel.TabIndex = 1;
            // 
            // lblMessage
            // 
            lblMessage.AutoSize = true;
            lblMessage.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
            lblMessage.ForeColor = Color.FromArgb(64, 64, 64);
            lblMessage.Location = new Point(45, 12);
            lblMessage.Margin = new Padding(5, 12, 3, 0);
            lblMessage.Name = "lblMessage";
            lblMessage.Size = new Size(71, 15);
            lblMessage.TabIndex = 1;
            lblMessage.Text = @"";
            lblMessage.TextAlign = ContentAlignment.MiddleLeft;
            lblMessage.UseMnemonic = false;
            // 
            // progressWheel
            // 
            progressWheel.CustomColor = Color.Empty;
            progressWheel.Grayscale = true;
            progressWheel.Location = new Point(10, 10);
            progressWheel.Margin = new Padding(10, 10, 3, 3);
            progressWheel.Name = "progressWheel";
            progressWheel.Size = new Size(20, 20);
            progressWheel.TabIndex = 2;
            // 
            // pnlBottom
            // 
            pnlBottom.Anchor = ((AnchorStyles) (((AnchorStyles.Top | AnchorStyles.Bottom) 
                | (AnchorStyles.Left | AnchorStyles.Right))));
            pnlBottom.AutoSize = true;
            pnlBottom.BackColor = Color.Transparent;
            pnlBottom.ColumnCount = 3;
            pnlBottom.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlBottom.ColumnStyles.Add(new ColumnStyle());
            pnlBottom.ColumnStyles.Add(new ColumnStyle());
            pnlBottom.Controls.Add(btnRight, 2, 0);
            pnlBottom.Controls.Add(btnLeft, 1, 0);
            pnlBottom.Location = new Point(0, 43);
            pnlBottom.Margin = new Padding(0);
            pnlBottom.Name = "pnlBottom";
            pnlBottom.RowCount = 1;
            pnlBottom.RowStyles.Add(new RowStyle());
            pnlBottom.Size = new Size(526, 63);
            pnlBottom.TabIndex = 0;
            // 
            // btnRight
            // 
            btnRight.Anchor = AnchorStyles.Right;
            btnRight.AutoSize = true;
            btnRight.BackColorEnd = Color.FromArgb(200, 200, 200);
            btnRight.BackColorStart = Color.FromArgb(240, 240, 240);
            btnRight.BorderColor = Color.FromArgb(152, 156, 162);
            btnRight.ButtonType = ButtonType.Button;
            btnRight.CornerRadius = 3F;
            btnRight.DisabledImage = null;
            btnRight.EmbossedText = true;
            btnRight.FlatAppearance.BorderColor = Color.FromArgb(1, 240, 240, 240);
            btnRight.FlatAppearance.BorderSize = 0;
            btnRight.FlatAppearance.MouseDownBackColor = Color.Transparent;
            btnRight.FlatAppearance.MouseOverBackColor = Color.Transparent;
            btnRight.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
            btnRight.Image = null;
            btnRight.Location = new Point(456, 18);
            btnRight.Margin = new Padding(10);
            btnRight.Name = "btnRight";
            btnRight.Size = new Size(60, 26);
            btnRight.SquareLeft = false;
            btnRight.SquareRight = false;
            btnRight.TabIndex = 5;
            btnRight.Text = "Cancel";
            btnRight.ToggleState = State.Normal;
            btnRight.UseVisualStyleBackColor = true;
            btnRight.Click += btnRight_Click;
            // 
            // btnLeft
            // 
            btnLeft.Anchor = AnchorStyles.Right;
            btnLeft.AutoSize = true;
            btnLeft.BackColorEnd = Color.FromArgb(200, 200, 200);
            btnLeft.BackColorStart = Color.FromArgb(240, 240, 240);
            btnLeft.BorderColor = Color.FromArgb(152, 156, 162);
            btnLeft.ButtonType = ButtonType.Button;
            btnLeft.CornerRadius = 3F;
            btnLeft.DisabledImage = null;
            btnLeft.EmbossedText = true;
            btnLeft.FlatAppearance.BorderColor = Color.FromArgb(1, 240, 240, 240);
            btnLeft.FlatAppearance.BorderSize = 0;
            btnLeft.FlatAppearance.MouseDownBackColor = Color.Transparent;
            btnLeft.FlatAppearance.MouseOverBackColor = Color.Transparent;
            btnLeft.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
            btnLeft.Image = null;
            btnLeft.Location = new Point(376, 18);
            btnLeft.Margin = new Padding(20, 10, 0, 10);
            btnLeft.Name = "btnLeft";
            btnLeft.Size = new Size(70, 26);
            btnLeft.SquareLeft = false;
            btnLeft.SquareRight = false;
            btnLeft.TabIndex = 2;
            btnLeft.Text = "Restore";
            btnLeft.ToggleState = State.Normal;
            btnLeft.UseVisualStyleBackColor = true;
            btnLeft.Click += btnLeft_Click;
            // 
            // RestoreDeletedMediaDialog
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            BackColor = Color.Transparent;
            Name = "RestoreDeletedMediaDialog";
            Size = new Size(526, 138);
            Load += RestoreDeletedMediaDialog_Load;
            pnlBackdrop.ResumeLayout(false);
            pnlBackdrop.PerformLayout();
            pnlContent.ResumeLayout(false);
            pnlContent.PerformLayout();
            contentTableLayoutPanel.ResumeLayout(false);
            contentTableLayoutPanel.PerformLayout();
            pnlBottom.ResumeLayout(false);
            pnlBottom.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// The two methods that take arguments use these delegates with Invoke; the parameterless
        /// ones cast to MethodInvoker instead.
        /// </summary>
        private delegate void SetProgressTextDelegate(string text);
        private delegate void ShowResultsDelegate(string message, bool anyMediaToRestore);
    }
        #endregion
}
