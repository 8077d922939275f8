namespace LanviRo.Desktop.Views
{
    sealed partial class SubscriptionDialog
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SubscriptionDialog));
            this.panel1 = new LanviRo.Desktop.Controls.ExtendedPanel();
            this.extendedPanel2 = new LanviRo.Desktop.Controls.ExtendedPanel();
            this.lblInstruction = new System.Windows.Forms.Label();
            this.txtLink = new LanviRo.Desktop.Controls.PromptedTextBox();
            this.lblError = new System.Windows.Forms.Label();
            this.extendedPanel1 = new LanviRo.Desktop.Controls.ExtendedTableLayoutPanel();
            this.progressWheel = new LanviRo.Desktop.Controls.ProgressWheel();
            this.btnSubscribe = new LanviRo.Desktop.Controls.ExtendedButton();
            this.panel1.SuspendLayout();
            this.extendedPanel2.SuspendLayout();
            this.extendedPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Controls.Add(this.extendedPanel2);
            this.panel1.Controls.Add(this.extendedPanel1);
            this.panel1.Name = "panel1";
            // 
            // extendedPanel2
            // 
            resources.ApplyResources(this.extendedPanel2, "extendedPanel2");
            this.extendedPanel2.Controls.Add(this.lblInstruction);
            this.extendedPanel2.Controls.Add(this.txtLink);
            this.extendedPanel2.Controls.Add(this.lblError);
            this.extendedPanel2.Name = "extendedPanel2";
            this.extendedPanel2.Paint += new System.Windows.Forms.PaintEventHandler(this.OnPaint);
            // 
            // lblInstruction
            // 
            this.lblInstruction.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblInstruction, "lblInstruction");
            this.lblInstruction.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.lblInstruction.Name = "lblInstruction";
            // 
            // txtLink
            // 
            resources.ApplyResources(this.txtLink, "txtLink");
            this.txtLink.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtLink.FocusSelect = true;
            this.txtLink.Name = "txtLink";
            this.txtLink.PromptFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtLink.PromptForeColor = System.Drawing.SystemColors.GrayText;
            this.txtLink.PromptText = "http://";
            this.txtLink.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtLink_KeyDown);
            this.txtLink.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtLink_KeyPress);
            // 
            // lblError
            // 
            this.lblError.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.lblError, "lblError");
            this.lblError.ForeColor = System.Drawing.Color.Red;
            this.lblError.Name = "lblError";
            // 
            // extendedPanel1
            // 
            resources.ApplyResources(this.extendedPanel1, "extendedPanel1");
            this.extendedPanel1.BackColor = System.Drawing.Color.White;
            this.extendedPanel1.Controls.Add(this.progressWheel, 0, 0);
            this.extendedPanel1.Controls.Add(this.btnSubscribe, 1, 0);
            this.extendedPanel1.Name = "extendedPanel1";
            // 
            // progressWheel
            // 
            resources.ApplyResources(this.progressWheel, "progressWheel");
            this.progressWheel.BackColor = System.Drawing.Color.Transparent;
            this.progressWheel.CustomColor = System.Drawing.Color.Silver;
            this.progressWheel.Grayscale = true;
            this.progressWheel.Name = "progressWheel";
            // 
            // btnSubscribe
            // 
            this.btnSubscribe.BackColor = System.Drawing.Color.Transparent;
            this.btnSubscribe.BackColorEnd = System.Drawing.Color.FromArgb(206, 206, 208);
            this.btnSubscribe.BackColorStart = System.Drawing.Color.FromArgb(236, 237, 239);
            this.btnSubscribe.BorderColor = System.Drawing.Color.FromArgb(152, 156, 162);
            this.btnSubscribe.ButtonType = LanviRo.Desktop.Controls.ButtonType.Default;
            this.btnSubscribe.CornerRadius = 5F;
            this.btnSubscribe.DisabledImage = null;
            this.btnSubscribe.EmbossedText = true;
            this.btnSubscribe.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(1, 236, 237, 239);
            this.btnSubscribe.FlatAppearance.BorderSize = 0;
            this.btnSubscribe.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnSubscribe.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnSubscribe.ForeColor = System.Drawing.Color.FromArgb(32, 32, 32);
            this.btnSubscribe.Image = null;
            resources.ApplyResources(this.btnSubscribe, "btnSubscribe");
            this.btnSubscribe.Name = "btnSubscribe";
            this.btnSubscribe.SquareLeft = false;
            this.btnSubscribe.SquareRight = false;
            this.btnSubscribe.ToggleState = LanviRo.Desktop.Controls.State.Normal;
            this.btnSubscribe.UseVisualStyleBackColor = false;
            this.btnSubscribe.Click += new System.EventHandler(this.OnSubscriptionClicked);
            this.btnSubscribe.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ImportView_KeyDown);
            // 
            // SubscriptionDialog
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.panel1);
            this.MinimumSize = new System.Drawing.Size(250, 162);
            this.Name = "SubscriptionDialog";
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnDragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.OnDragEnter);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ImportView_KeyDown);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.extendedPanel2.ResumeLayout(false);
            this.extendedPanel2.PerformLayout();
            this.extendedPanel1.ResumeLayout(false);
            this.extendedPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private LanviRo.Desktop.Controls.ExtendedPanel panel1;
        private System.Windows.Forms.Label lblInstruction;
        private LanviRo.Desktop.Controls.ExtendedButton btnSubscribe;
        private System.Windows.Forms.Label lblError;
        private LanviRo.Desktop.Controls.PromptedTextBox txtLink;
        private LanviRo.Desktop.Controls.ExtendedTableLayoutPanel extendedPanel1;
        private LanviRo.Desktop.Controls.ExtendedPanel extendedPanel2;
        private LanviRo.Desktop.Controls.ProgressWheel progressWheel;
    }
}
