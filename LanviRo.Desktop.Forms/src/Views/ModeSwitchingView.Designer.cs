using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LanviRo.Desktop.Controls;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinEditors;
using LanviRo.Desktop.Forms.Properties;

namespace LanviRo.Desktop.Views
{
    partial class ModeSwitchingView
    {
        private IContainer components;
        private ExtendedPanel topContainer;
        private ExtendedTableLayoutPanel pnlBottom;
        private ExtendedButton btnDone;
        private ExtendedPanel pnlMiddle;
        private LinkLabel lnkHelp;
        private ExtendedPanel pnlImage;
        private GradientPanel pnlTop;
        private TableLayoutPanel tableLayoutPanel1;
        private UltraLabel lblFirstInstruction;
        private RoundedBorderGradientPanel pnlFirstStep;
        private RoundedBorderGradientPanel pnlSecondStep;
        private UltraLabel lblSecondInstruction;
        private Label label1;
        private Label label2;
        private Panel pnlSteps;
        private TableLayoutPanel tableLayoutPanel2;
        private Label lblTitle;
        private UltraLabel ultraLabel1;
        private UltraPictureBox imgDevice;
        private Label lblDeviceName;
        private TableLayoutPanel pnlConfirmation;
        private Label lblConfirmation;
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ModeSwitchingView));
            var appearance26 = new Infragistics.Win.Appearance();
            var appearance2 = new Infragistics.Win.Appearance();
            var appearance3 = new Infragistics.Win.Appearance();
            var appearance1 = new Infragistics.Win.Appearance();
            this.topContainer = new LanviRo.Desktop.Controls.ExtendedPanel();
            this.pnlMiddle = new LanviRo.Desktop.Controls.ExtendedPanel();
            this.pnlImage = new LanviRo.Desktop.Controls.ExtendedPanel();
            this.pnlConfirmation = new System.Windows.Forms.TableLayoutPanel();
            this.lblDeviceName = new System.Windows.Forms.Label();
            this.imgDevice = new Infragistics.Win.UltraWinEditors.UltraPictureBox();
            this.lblConfirmation = new System.Windows.Forms.Label();
            this.pnlSteps = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.lblSecondInstruction = new Infragistics.Win.Misc.UltraLabel();
            this.pnlFirstStep = new LanviRo.Desktop.Controls.RoundedBorderGradientPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.pnlSecondStep = new LanviRo.Desktop.Controls.RoundedBorderGradientPanel();
            this.label2 = new System.Windows.Forms.Label();
            this.lblFirstInstruction = new Infragistics.Win.Misc.UltraLabel();
            this.pnlTop = new LanviRo.Desktop.Controls.GradientPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.lblTitle = new System.Windows.Forms.Label();
            this.pnlBottom = new LanviRo.Desktop.Controls.ExtendedTableLayoutPanel();
            this.ultraLabel1 = new Infragistics.Win.Misc.UltraLabel();
            this.lnkHelp = new System.Windows.Forms.LinkLabel();
            this.btnDone = new LanviRo.Desktop.Controls.ExtendedButton();
            this.topContainer.SuspendLayout();
            this.pnlMiddle.SuspendLayout();
            this.pnlImage.SuspendLayout();
            this.pnlConfirmation.SuspendLayout();
            this.pnlSteps.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.pnlFirstStep.SuspendLayout();
            this.pnlSecondStep.SuspendLayout();
            this.pnlTop.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.pnlBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // topContainer
            // 
            this.topContainer.BackColor = System.Drawing.Color.White;
            this.topContainer.Controls.Add(this.pnlMiddle);
            this.topContainer.Controls.Add(this.pnlSteps);
            this.topContainer.Controls.Add(this.pnlTop);
            this.topContainer.Controls.Add(this.pnlBottom);
            resources.ApplyResources(this.topContainer, "topContainer");
            this.topContainer.Name = "topContainer";
            // 
            // pnlMiddle
            // 
            this.pnlMiddle.BackColor = System.Drawing.Color.White;
            this.pnlMiddle.Controls.Add(this.pnlImage);
            resources.ApplyResources(this.pnlMiddle, "pnlMiddle");
            this.pnlMiddle.Name = "pnlMiddle";
            // 
            // pnlImage
            // 
            this.pnlImage.BackColor = System.Drawing.Color.Transparent;
            this.pnlImage.BackgroundImage = Resources.ModeSwitching_Disconnect;
            resources.ApplyResources(this.pnlImage, "pnlImage");
            this.pnlImage.Controls.Add(this.pnlConfirmation);
            this.pnlImage.Name = "pnlImage";
            // 
            // pnlConfirmation
            // 
            resources.ApplyResources(this.pnlConfirmation, "pnlConfirmation");
            this.pnlConfirmation.Controls.Add(this.lblDeviceName, 1, 1);
            this.pnlConfirmation.Controls.Add(this.imgDevice, 0, 1);
            this.pnlConfirmation.Controls.Add(this.lblConfirmation, 0, 0);
            this.pnlConfirmation.Name = "pnlConfirmation";
            // 
            // lblDeviceName
            // 
            resources.ApplyResources(this.lblDeviceName, "lblDeviceName");
            this.lblDeviceName.AutoEllipsis = true;
            this.lblDeviceName.BackColor = System.Drawing.Color.Transparent;
            this.lblDeviceName.ForeColor = Color.FromArgb(64, 64, 64);
            this.lblDeviceName.Name = "lblDeviceName";
            this.lblDeviceName.UseMnemonic = false;
            // 
            // imgDevice
            // 
            resources.ApplyResources(this.imgDevice, "imgDevice");
            appearance26.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(appearance26.FontData, "appearance26.FontData");
            resources.ApplyResources(appearance26, "appearance26");
            appearance26.ForceApplyResources = "FontData|";
            this.imgDevice.Appearance = appearance26;
            this.imgDevice.BorderShadowColor = System.Drawing.Color.Empty;
            this.imgDevice.Name = "imgDevice";
            this.imgDevice.ScaleImage = Infragistics.Win.ScaleImage.Always;
            this.imgDevice.UseAppStyling = false;
            // 
            // lblConfirmation
            // 
            resources.ApplyResources(this.lblConfirmation, "lblConfirmation");
            this.pnlConfirmation.SetColumnSpan(this.lblConfirmation, 2);
            this.lblConfirmation.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.lblConfirmation.Name = "lblConfirmation";
            this.lblConfirmation.UseMnemonic = false;
            // 
            // pnlSteps
            // 
            resources.ApplyResources(this.pnlSteps, "pnlSteps");
            this.pnlSteps.BackColor = System.Drawing.Color.Transparent;
            this.pnlSteps.Controls.Add(this.tableLayoutPanel1);
            this.pnlSteps.Name = "pnlSteps";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.Transparent;
            this.tableLayoutPanel1.Controls.Add(this.lblSecondInstruction, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.pnlFirstStep, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.pnlSecondStep, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.lblFirstInstruction, 1, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // lblSecondInstruction
            // 
            resources.ApplyResources(this.lblSecondInstruction, "lblSecondInstruction");
            appearance2.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            resources.ApplyResources(appearance2, "appearance2");
            resources.ApplyResources(appearance2.FontData, "appearance2.FontData");
            appearance2.ForceApplyResources = "FontData|";
            this.lblSecondInstruction.Appearance = appearance2;
            this.lblSecondInstruction.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.lblSecondInstruction.Name = "lblSecondInstruction";
            // 
            // pnlFirstStep
            // 
            resources.ApplyResources(this.pnlFirstStep, "pnlFirstStep");
            this.pnlFirstStep.Controls.Add(this.label1);
            this.pnlFirstStep.GradientStartColor = System.Drawing.Color.Transparent;
            this.pnlFirstStep.GradientStopColor = System.Drawing.Color.Transparent;
            this.pnlFirstStep.Name = "pnlFirstStep";
            this.pnlFirstStep.RPBorderColor = System.Drawing.Color.Transparent;
            this.pnlFirstStep.RPBorderRadius = 14;
            this.pnlFirstStep.RPFillColor = System.Drawing.Color.Transparent;
            this.pnlFirstStep.RPHighlightLeft = System.Drawing.Color.Transparent;
            this.pnlFirstStep.RPHighlightRight = System.Drawing.Color.Transparent;
            this.pnlFirstStep.ShowShadow = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.label1.Name = "label1";
            // 
            // pnlSecondStep
            // 
            resources.ApplyResources(this.pnlSecondStep, "pnlSecondStep");
            this.pnlSecondStep.Controls.Add(this.label2);
            this.pnlSecondStep.GradientStartColor = System.Drawing.Color.Transparent;
            this.pnlSecondStep.GradientStopColor = System.Drawing.Color.Transparent;
            this.pnlSecondStep.Name = "pnlSecondStep";
            this.pnlSecondStep.RPBorderColor = System.Drawing.Color.Transparent;
            this.pnlSecondStep.RPBorderRadius = 14;
            this.pnlSecondStep.RPFillColor = System.Drawing.Color.Transparent;
            this.pnlSecondStep.RPHighlightLeft = System.Drawing.Color.Transparent;
            this.pnlSecondStep.RPHighlightRight = System.Drawing.Color.Transparent;
            this.pnlSecondStep.ShowShadow = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.label2.Name = "label2";
            // 
            // lblFirstInstruction
            // 
            resources.ApplyResources(this.lblFirstInstruction, "lblFirstInstruction");
            appearance3.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            resources.ApplyResources(appearance3, "appearance3");
            resources.ApplyResources(appearance3.FontData, "appearance3.FontData");
            appearance3.ForceApplyResources = "FontData|";
            this.lblFirstInstruction.Appearance = appearance3;
            this.lblFirstInstruction.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.lblFirstInstruction.Name = "lblFirstInstruction";
            // 
            // pnlTop
            // 
            this.pnlTop.Controls.Add(this.tableLayoutPanel2);
            resources.ApplyResources(this.pnlTop, "pnlTop");
            this.pnlTop.GradientStartColor = System.Drawing.Color.FromArgb(133, 133, 133);
            this.pnlTop.GradientStopColor = System.Drawing.Color.FromArgb(96, 96, 96);
            this.pnlTop.Name = "pnlTop";
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.lblTitle, 0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // lblTitle
            // 
            resources.ApplyResources(this.lblTitle, "lblTitle");
            this.lblTitle.AutoEllipsis = true;
            this.lblTitle.BackColor = System.Drawing.Color.Transparent;
            this.lblTitle.ForeColor = System.Drawing.Color.White;
            this.lblTitle.Name = "lblTitle";
            // 
            // pnlBottom
            // 
            this.pnlBottom.BackColor = System.Drawing.Color.WhiteSmoke;
            resources.ApplyResources(this.pnlBottom, "pnlBottom");
            ((System.Windows.Forms.TableLayoutPanel)this.pnlBottom).Controls.Add(this.ultraLabel1, 0, 0);
            ((System.Windows.Forms.TableLayoutPanel)this.pnlBottom).Controls.Add(this.lnkHelp, 0, 1);
            ((System.Windows.Forms.TableLayoutPanel)this.pnlBottom).Controls.Add(this.btnDone, 1, 0);
            this.pnlBottom.Name = "pnlBottom";
            // 
            // ultraLabel1
            // 
            resources.ApplyResources(this.ultraLabel1, "ultraLabel1");
            resources.ApplyResources(appearance1, "appearance1");
            resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
            appearance1.ForceApplyResources = "FontData|";
            this.ultraLabel1.Appearance = appearance1;
            this.ultraLabel1.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.ultraLabel1.Name = "ultraLabel1";
            // 
            // lnkHelp
            // 
            this.lnkHelp.ActiveLinkColor = System.Drawing.Color.DodgerBlue;
            resources.ApplyResources(this.lnkHelp, "lnkHelp");
            this.lnkHelp.AutoEllipsis = true;
            this.lnkHelp.BackColor = System.Drawing.Color.Transparent;
            this.lnkHelp.ForeColor = System.Drawing.Color.DodgerBlue;
            this.lnkHelp.LinkColor = System.Drawing.Color.DodgerBlue;
            this.lnkHelp.Name = "lnkHelp";
            this.lnkHelp.TabStop = true;
            this.lnkHelp.VisitedLinkColor = System.Drawing.Color.DodgerBlue;
            this.lnkHelp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkHelp_LinkClicked);
            // 
            // btnDone
            // 
            resources.ApplyResources(this.btnDone, "btnDone");
            this.btnDone.BackColorEnd = System.Drawing.Color.FromArgb(206, 206, 208);
            this.btnDone.BackColorStart = System.Drawing.Color.FromArgb(236, 237, 239);
            this.btnDone.BorderColor = System.Drawing.Color.FromArgb(152, 156, 162);
            this.btnDone.ButtonType = LanviRo.Desktop.Controls.ButtonType.ROUNDED_UPPER_ONLY;
            this.btnDone.CornerRadius = 4F;
            this.btnDone.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnDone.DisabledImage = null;
            this.btnDone.EmbossedText = false;
            this.btnDone.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(1, 236, 237, 239);
            this.btnDone.FlatAppearance.BorderSize = 0;
            this.btnDone.FlatAppearance.MouseDownBackColor = System.Drawing.Color.Transparent;
            this.btnDone.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Transparent;
            this.btnDone.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.btnDone.Image = null;
            this.btnDone.Name = "btnDone";
            ((System.Windows.Forms.TableLayoutPanel)this.pnlBottom).SetRowSpan(this.btnDone, 2);
            this.btnDone.SquareLeft = false;
            this.btnDone.SquareRight = false;
            this.btnDone.ToggleState = LanviRo.Desktop.Controls.State.RESTING;
            this.btnDone.UseMnemonic = false;
            this.btnDone.UseVisualStyleBackColor = true;
            this.btnDone.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // ModeSwitchingView
            // 
            this.AcceptButton = this.btnDone;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.btnDone;
            this.Controls.Add(this.topContainer);
            this.MaximumSize = new System.Drawing.Size(500, 543);
            this.MinimumSize = new System.Drawing.Size(500, 543);
            this.Name = "ModeSwitchingView";
            this.topContainer.ResumeLayout(false);
            this.topContainer.PerformLayout();
            this.pnlMiddle.ResumeLayout(false);
            this.pnlImage.ResumeLayout(false);
            this.pnlConfirmation.ResumeLayout(false);
            this.pnlConfirmation.PerformLayout();
            this.pnlSteps.ResumeLayout(false);
            this.pnlSteps.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.pnlFirstStep.ResumeLayout(false);
            this.pnlSecondStep.ResumeLayout(false);
            this.pnlTop.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.pnlBottom.ResumeLayout(false);
            this.pnlBottom.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
