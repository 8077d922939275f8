using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

using Infragistics.Win;

namespace LanviRo.Desktop.Controls
{
    partial class ProgressView
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
						this.components = new System.ComponentModel.Container();
						Infragistics.Win.Appearance progressBarAppearance = new Infragistics.Win.Appearance();
						Infragistics.Win.Appearance progressBarFillAppearance = new Infragistics.Win.Appearance();
						System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressView));
						Infragistics.Win.Appearance bottomLabelAppearance = new Infragistics.Win.Appearance();
						this.progressBar = new Infragistics.Win.UltraWinProgressBar.UltraProgressBar();
						this.progressMessageLabel = new System.Windows.Forms.Label();
						this.progressCompletedLabel = new System.Windows.Forms.Label();
						this.progressOutline = new LanviRo.Desktop.Controls.TransparentPanel();
						this.toolTip = new System.Windows.Forms.ToolTip(this.components);
						this.cancelProgress = new LanviRo.Desktop.Controls.ExtendedButton();
						this.progressWheel = new LanviRo.Desktop.Controls.ProgressWheel();
						this.bottomLabel = new Infragistics.Win.Misc.UltraLabel();
						this.progressOutline.SuspendLayout();
						this.SuspendLayout();
						// 
						// progressBar
						// 
						progressBarAppearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(248)))), ((int)(((byte)(249)))), ((int)(((byte)(249)))));
						progressBarAppearance.BackColor2 = System.Drawing.Color.Transparent;
						this.progressBar.Appearance = progressBarAppearance;
						this.progressBar.BorderStyle = Infragistics.Win.UIElementBorderStyle.Solid;
						this.progressBar.Dock = System.Windows.Forms.DockStyle.Fill;
						progressBarFillAppearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(202)))), ((int)(((byte)(202)))), ((int)(((byte)(202)))));
						progressBarFillAppearance.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(175)))), ((int)(((byte)(175)))), ((int)(((byte)(175)))));
						progressBarFillAppearance.BackGradientStyle = Infragistics.Win.GradientStyle.GlassBottomUp;
						this.progressBar.FillAppearance = progressBarFillAppearance;
						this.progressBar.Location = new System.Drawing.Point(0, 0);
						this.progressBar.Name = "progressBar";
						this.progressBar.Size = new System.Drawing.Size(253, 15);
						this.progressBar.Step = 6;
						this.progressBar.TabIndex = 6;
						this.progressBar.Text = "[Formatted]";
						this.progressBar.TextVisible = false;
						this.progressBar.UseAppStyling = false;
						this.progressBar.UseFlatMode = Infragistics.Win.DefaultableBoolean.True;
						this.progressBar.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
						this.progressBar.Paint += new System.Windows.Forms.PaintEventHandler(this.progressBar_Paint);
						this.progressBar.Resize += new System.EventHandler(this.progressBar_Resize);
						// 
						// progressMessageLabel
						// 
						this.progressMessageLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
						this.progressMessageLabel.AutoEllipsis = true;
						this.progressMessageLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
						this.progressMessageLabel.ForeColor = System.Drawing.Color.Black;
						this.progressMessageLabel.Location = new System.Drawing.Point(0, -2);
						this.progressMessageLabel.Name = "progressMessageLabel";
						this.progressMessageLabel.Size = new System.Drawing.Size(357, 13);
						this.progressMessageLabel.TabIndex = 0;
						this.progressMessageLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
						this.progressMessageLabel.UseMnemonic = false;
						// 
						// progressCompletedLabel
						// 
						this.progressCompletedLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
						this.progressCompletedLabel.AutoEllipsis = true;
						this.progressCompletedLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
						this.progressCompletedLabel.ForeColor = System.Drawing.Color.Black;
						this.progressCompletedLabel.Location = new System.Drawing.Point(0, -2);
						this.progressCompletedLabel.Name = "progressCompletedLabel";
						this.progressCompletedLabel.Size = new System.Drawing.Size(351, 13);
						this.progressCompletedLabel.TabIndex = 56;
						this.progressCompletedLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
						this.progressCompletedLabel.UseMnemonic = false;
						this.progressCompletedLabel.Visible = false;
						// 
						// progressOutline
						// 
						this.progressOutline.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
						this.progressOutline.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
						this.progressOutline.Controls.Add(this.progressBar);
						this.progressOutline.Location = new System.Drawing.Point(48, 16);
						this.progressOutline.Name = "progressOutline";
						this.progressOutline.Size = new System.Drawing.Size(253, 15);
						this.progressOutline.TabIndex = 57;
						this.progressOutline.Paint += new System.Windows.Forms.PaintEventHandler(this.progressOutline_Paint);
						// 
						// cancelProgress
						// 
						this.cancelProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
						this.cancelProgress.BackColor = System.Drawing.Color.Transparent;
						this.cancelProgress.BackColorEnd = System.Drawing.Color.Transparent;
						this.cancelProgress.BackColorStart = System.Drawing.Color.Transparent;
						this.cancelProgress.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(152)))), ((int)(((byte)(156)))), ((int)(((byte)(162)))));
						this.cancelProgress.ButtonType = LanviRo.Desktop.Controls.ButtonType.NoBorder;
						this.cancelProgress.CornerRadius = 5F;
						this.cancelProgress.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
						this.cancelProgress.FlatAppearance.BorderSize = 0;
						this.cancelProgress.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
						this.cancelProgress.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
						this.cancelProgress.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
						this.cancelProgress.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
						this.cancelProgress.Image = global::LanviRo.Desktop.Controls.Properties.Resources.btn_cancel;
						this.cancelProgress.Location = new System.Drawing.Point(309, 17);
						this.cancelProgress.Name = "cancelProgress";
						this.cancelProgress.Size = new System.Drawing.Size(14, 14);
						this.cancelProgress.TabIndex = 55;
						this.cancelProgress.TabStop = false;
						this.cancelProgress.ToggleState = State.None;
						this.toolTip.SetToolTip(this.cancelProgress, "Cancel");
						this.cancelProgress.UseVisualStyleBackColor = false;
						this.cancelProgress.Click += new System.EventHandler(this.closeProgress_Click);
						// 
						// progressWheel
						// 
						this.progressWheel.BackColor = System.Drawing.Color.Transparent;
						this.progressWheel.CustomColor = System.Drawing.Color.Empty;
						this.progressWheel.Grayscale = true;
						this.progressWheel.Location = new System.Drawing.Point(20, 13);
						this.progressWheel.Name = "progressWheel";
						this.progressWheel.Size = new System.Drawing.Size(20, 20);
						this.progressWheel.TabIndex = 58;
						this.progressWheel.Visible = false;
						// 
						// bottomLabel
						// 
						bottomLabelAppearance.BackColor = System.Drawing.Color.Transparent;
						bottomLabelAppearance.FontData.BoldAsString = "True";
						bottomLabelAppearance.ForeColor = System.Drawing.Color.White;
						bottomLabelAppearance.TextHAlignAsString = "Center";
						this.bottomLabel.Appearance = bottomLabelAppearance;
						this.bottomLabel.Dock = System.Windows.Forms.DockStyle.Fill;
						this.bottomLabel.Location = new System.Drawing.Point(0, 0);
						this.bottomLabel.Name = "bottomLabel";
						this.bottomLabel.Size = new System.Drawing.Size(357, 34);
						this.bottomLabel.TabIndex = 58;
						this.bottomLabel.Text = "    ";
						this.bottomLabel.UseAppStyling = false;
						this.bottomLabel.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
						// 
						// ProgressView
						// 
						this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
						this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
						this.BackColor = System.Drawing.Color.Transparent;
						this.Controls.Add(this.progressWheel);
						this.Controls.Add(this.progressOutline);
						this.Controls.Add(this.progressCompletedLabel);
						this.Controls.Add(this.cancelProgress);
						this.Controls.Add(this.progressMessageLabel);
						this.Controls.Add(this.bottomLabel);
						this.Name = "ProgressView";
						this.Size = new System.Drawing.Size(357, 34);
						this.progressOutline.ResumeLayout(false);
						this.ResumeLayout(false);
        }

        #endregion

        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected Infragistics.Win.UltraWinProgressBar.UltraProgressBar progressBar;
        private System.Windows.Forms.ToolTip toolTip;
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected ExtendedButton cancelProgress;
        private Label progressMessageLabel;
        private Label progressCompletedLabel;
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        protected TransparentPanel progressOutline;
				private Infragistics.Win.Misc.UltraLabel bottomLabel;
				protected ProgressWheel progressWheel;
   }
}
