/*
 * Presents a read-only result dialog. IResultView.Show writes the window caption, a heading label
 * and a body text box, then calls ShowModal. The exit button, the Enter key (through AcceptButton)
 * and the Escape key each close the window.
 */
namespace LanviRo.Desktop.Views
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using LanviRo.Desktop.Controls;
    using LanviRo.Desktop.Interfaces;

    public sealed class ResultView : DTDialogBase, IResultView
    {
        private IContainer components = null;
        private Panel panel1;
        private Panel panel2;
        private TextBox txtSyncResult;
        private Label lblSyncResult;
        public ExtendedButton exitButton;

        #region Basic
        public ResultView()
        {
            InitializeComponent();
            CanMinimize = false;
            AllowResize = true;
        }

        #endregion

        #region IResultView Members

        /// <summary>
        /// The three texts are assigned before ShowModal so the dialog opens already filled in.
        /// </summary>
        void IResultView.Show(String caption, String title, String body)
        {
            Title = caption;
            this.lblSyncResult.Text = title;
            this.txtSyncResult.Text = body;

            this.ShowModal();
        }

        #endregion

        private void exitButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void ResultView_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the form directly, without going through the exit button's click
            // handler.
            if (e.KeyCode == Keys.Escape)
            {
                this.Close();
            }
        }

        #region Dispose and Initialize

        protected override void Dispose(Boolean disposing)
        {
            // The null check matters because components starts as null and InitializeComponent
            // never assigns it.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ResultView));

            this.panel1 = new Panel();
            this.exitButton = new ExtendedButton();
            this.txtSyncResult = new TextBox();
            this.panel2 = new Panel();
            this.lblSyncResult = new Label();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();

            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = Color.FromArgb(240, 240, 240);
            this.panel1.Controls.Add(this.exitButton);
            this.panel1.Controls.Add(this.txtSyncResult);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Name = "panel1";

            resources.ApplyResources(this.exitButton, "exitButton");
            this.exitButton.BackColor = Color.Transparent;
            this.exitButton.BackColorEnd = Color.FromArgb(206, 206, 208);
            this.exitButton.BackColorStart = Color.FromArgb(236, 237, 239);
            this.exitButton.BorderColor = Color.FromArgb(152, 156, 162);
            this.exitButton.ButtonType = ButtonType.Action;
            this.exitButton.CornerRadius = 6F;
            this.exitButton.DialogResult = DialogResult.OK;
            this.exitButton.FlatAppearance.BorderColor = Color.FromArgb(1, 236, 237, 239);
            this.exitButton.FlatAppearance.BorderSize = 0;
            this.exitButton.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.exitButton.FlatAppearance.MouseOverBackColor = Color.Transparent;
            this.exitButton.Image = null;
            this.exitButton.Name = "exitButton";
            this.exitButton.ToggleState = State.Normal;
            this.exitButton.UseVisualStyleBackColor = false;
            this.exitButton.Click += new EventHandler(this.exitButton_Click);

            resources.ApplyResources(this.txtSyncResult, "txtSyncResult");
            this.txtSyncResult.BackColor = Color.White;
            this.txtSyncResult.BorderStyle = BorderStyle.FixedSingle;
            this.txtSyncResult.Cursor = Cursors.Default;
            this.txtSyncResult.ForeColor = Color.FromArgb(64, 64, 64);
            this.txtSyncResult.Name = "txtSyncResult";
            this.txtSyncResult.ReadOnly = true;

            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Controls.Add(this.lblSyncResult);
            this.panel2.Name = "panel2";

            resources.ApplyResources(this.lblSyncResult, "lblSyncResult");
            this.lblSyncResult.BackColor = Color.Transparent;
            this.lblSyncResult.ForeColor = Color.FromArgb(64, 64, 64);
            this.lblSyncResult.Name = "lblSyncResult";

            this.AcceptButton = this.exitButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.panel1);
            this.Name = "ResultView";
            this.KeyDown += new KeyEventHandler(this.ResultView_KeyDown);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
