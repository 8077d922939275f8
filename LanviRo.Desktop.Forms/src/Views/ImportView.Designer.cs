namespace LanviRo.Desktop.Views
{
    partial class ImportView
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportView));
            this.importPanel = new System.Windows.Forms.Panel();
            this.extendedPanel2 = new LanviRo.Desktop.Controls.ExtendedPanel();
            this.lblInstruction = new System.Windows.Forms.Label();
            this.txtLink = new LanviRo.Desktop.Controls.PromptedTextBox();
            this.lblError = new System.Windows.Forms.Label();
            this.extendedPanel1 = new LanviRo.Desktop.Controls.ExtendedTableLayoutPanel();
            this.btnImport = new LanviRo.Desktop.Controls.ExtendedButton();
            this.progressWheel = new LanviRo.Desktop.Controls.ProgressWheel();
            this.importPanel.SuspendLayout();
            this.extendedPanel2.SuspendLayout();
            this.extendedPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // importPanel
            // 
            this.importPanel.BackColor = System.Drawing.SystemColors.Control;
            this.importPanel.Controls.Add(this.extendedPanel2);
            this.importPanel.Controls.Add(this.extendedPanel1);
            resources.ApplyResources(this.importPanel, "importPanel");
            this.importPanel.Name = "importPanel";
            // 
            // extendedPanel2
            // 
            this.extendedPanel2.Controls.Add(this.lblInstruction);
            this.extendedPanel2.Controls.Add(this.txtLink);
            this.extendedPanel2.Controls.Add(this.lblError);
            resources.ApplyResources(this.extendedPanel2, "extendedPanel2");
            this.extendedPanel2.Name = "extendedPanel2";
            this.extendedPanel2.Paint += new System.Windows.Forms.PaintEventHandler(this.OnPaint);
            // 
            // lblInstruction
            // 
            resources.ApplyResources(this.lblInstruction, "lblInstruction");
            this.lblInstruction.BackColor = System.Drawing.Color.Transparent;
            this.lblInstruction.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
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
            resources.ApplyResources(this.lblError, "lblError");
            this.lblError.BackColor = System.Drawing.Color.Transparent;
            this.lblError.ForeColor = System.Drawing.Color.Red;
            this.lblError.Name = "lblError";
            // 
            // extendedPanel1
            // 
            resources.ApplyResources(this.extendedPanel1, "extendedPanel1");
            this.extendedPanel1.BackColor = System.Drawing.Color.White;
            this.extendedPanel1.Controls.Add(this.progressWheel, 0, 0);
            this.extendedPanel1.Controls.Add(this.btnImport, 1, 0);
            this.extendedPanel1.Name = "extendedPanel1";
            // 
            // btnImport
            // 
            resources.ApplyResources(this.btnImport, "btnImport");
            this.btnImport.BackColor = System.Drawing.Color.Transparent;
            this.btnImport.BackColorEnd = System.Drawing.Color.FromArgb(((int)(((byte)(206)))), ((int)(((byte)(206)))), ((int)(((byte)(208)))));
            this.btnImport.BackColorStart = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(237)))), ((int)(((byte)(239)))));
            this.btnImport.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(152)))), ((int)(((byte)(156)))), ((int)(((byte)(162)))));
            this.btnImport.ButtonType = LanviRo.Desktop.Controls.ButtonType.New;
            this.btnImport.CornerRadius = 5F;
            this.btnImport.DisabledImage = null;
            this.btnImport.EmbossedText = true;
            this.btnImport.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(236)))), ((int)(((byte)(237)))), ((int)(((byte)(239)))));
            this.btnImport.FlatAppearance.BorderSize = 0;
            this.btnImport.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnImport.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnImport.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(32)))), ((int)(((byte)(32)))));
            this.btnImport.Image = null;
            this.btnImport.Name = "btnImport";
            this.btnImport.SquareLeft = false;
            this.btnImport.SquareRight = false;
            this.btnImport.ToggleState = LanviRo.Desktop.Controls.State.Up;
            this.btnImport.UseVisualStyleBackColor = false;
            this.btnImport.Click += new System.EventHandler(this.importButton_Click);
            this.btnImport.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ImportView_KeyDown);
            // 
            // progressWheel
            // 
            resources.ApplyResources(this.progressWheel, "progressWheel");
            this.progressWheel.BackColor = System.Drawing.Color.Transparent;
            this.progressWheel.CustomColor = System.Drawing.Color.Silver;
            this.progressWheel.Grayscale = true;
            this.progressWheel.Name = "progressWheel";
            // 
            // ImportView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.importPanel);
            this.MinimumSize = new System.Drawing.Size(200, 126);
            this.Name = "ImportView";
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.OnDragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.OnDragEnter);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ImportView_KeyDown);
            this.importPanel.ResumeLayout(false);
            this.importPanel.PerformLayout();
            this.extendedPanel2.ResumeLayout(false);
            this.extendedPanel2.PerformLayout();
            this.extendedPanel1.ResumeLayout(false);
            this.extendedPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
        
        private System.Windows.Forms.Panel importPanel;
        private System.Windows.Forms.Label lblInstruction;
        private Desktop.Controls.ExtendedButton btnImport;
        private Desktop.Controls.PromptedTextBox txtLink;
        private System.Windows.Forms.Label lblError;
        private Desktop.Controls.ExtendedTableLayoutPanel extendedPanel1;
        private Desktop.Controls.ExtendedPanel extendedPanel2;
        private Desktop.Controls.ProgressWheel progressWheel;
    }
}
