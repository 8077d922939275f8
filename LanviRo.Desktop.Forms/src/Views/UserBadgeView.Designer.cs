using System.ComponentModel;
using System.Windows.Forms;
using LanviRo.Desktop.Controls;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;

namespace LanviRo.Desktop.Views
{
    partial class UserBadgeView
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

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
            Infragistics.Win.Appearance appearance19 = new Infragistics.Win.Appearance();
            this.headerPane = new LanviRo.Desktop.Controls.ExtendedPanel();
            this.userNameLabel = new Infragistics.Win.Misc.UltraLabel();
            this.userImage = new Infragistics.Win.UltraWinEditors.UltraPictureBox();
            this.headerText = new System.Windows.Forms.Label();
            this.headerPane.SuspendLayout();
            this.SuspendLayout();
            // 
            // headerPane
            // 
            this.headerPane.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.headerPane.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(174)))), ((int)(((byte)(174)))), ((int)(((byte)(174)))));
            this.headerPane.Controls.Add(this.userNameLabel);
            this.headerPane.Controls.Add(this.userImage);
            this.headerPane.Controls.Add(this.headerText);
            this.headerPane.Location = new System.Drawing.Point(0, 0);
            this.headerPane.Margin = new System.Windows.Forms.Padding(0);
            this.headerPane.Name = "headerPane";
            this.headerPane.Size = new System.Drawing.Size(214, 40);
            this.headerPane.TabIndex = 13;
            this.headerPane.Paint += new System.Windows.Forms.PaintEventHandler(this.headerPane_Paint);
            // 
            // userNameLabel
            // 
            this.userNameLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            appearance19.BackColor = System.Drawing.Color.Transparent;
            appearance19.ForeColor = System.Drawing.Color.Transparent;
            this.userNameLabel.Appearance = appearance19;
            this.userNameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.userNameLabel.Location = new System.Drawing.Point(43, 11);
            this.userNameLabel.Name = "userNameLabel";
            this.userNameLabel.Size = new System.Drawing.Size(168, 19);
            this.userNameLabel.TabIndex = 25;
            this.userNameLabel.UseAppStyling = false;
            this.userNameLabel.Paint += new System.Windows.Forms.PaintEventHandler(this.userNameLabel_Paint);
            // 
            // userImage
            // 
            this.userImage.BackColor = System.Drawing.Color.Transparent;
            this.userImage.BorderShadowColor = System.Drawing.Color.Empty;
            this.userImage.Location = new System.Drawing.Point(0, 0);
            this.userImage.MaintainAspectRatio = false;
            this.userImage.Margin = new System.Windows.Forms.Padding(0);
            this.userImage.Name = "userImage";
            this.userImage.ScaleImage = Infragistics.Win.ScaleImage.Always;
            this.userImage.Size = new System.Drawing.Size(39, 39);
            this.userImage.TabIndex = 11;
            // 
            // headerText
            // 
            this.headerText.AutoSize = true;
            this.headerText.BackColor = System.Drawing.Color.Transparent;
            this.headerText.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold);
            this.headerText.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(79)))), ((int)(((byte)(79)))), ((int)(((byte)(79)))));
            this.headerText.Location = new System.Drawing.Point(37, 6);
            this.headerText.Name = "headerText";
            this.headerText.Size = new System.Drawing.Size(0, 20);
            this.headerText.TabIndex = 9;
            // 
            // UserBadgeView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.AutoSize = true;
            this.Controls.Add(this.headerPane);
            this.Name = "UserBadgeView";
            this.Size = new System.Drawing.Size(214, 40);
            this.headerPane.ResumeLayout(false);
            this.headerPane.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private LanviRo.Desktop.Controls.ExtendedPanel headerPane;
        private System.Windows.Forms.Label headerText;
        private Infragistics.Win.UltraWinEditors.UltraPictureBox userImage;
        private Infragistics.Win.Misc.UltraLabel userNameLabel;
    }
}
