/*
 * Shows the About dialog. The constructor fills in the title and the version line, and a
 * designer-built table lays out the logo, the name, the version, two links and a Close button.
 * Clicking either link raises the matching event with no payload, so the handling is left to
 * whoever subscribes.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Desktop.Interfaces;

namespace LanviRo.Desktop.Views
{
    /// <summary>
    /// The About dialog: the program's name and version, with links to the licence and to the
    /// acknowledgments, which raise LicenseClicked and AcknowledgmentClicked.
    /// </summary>
    public class AboutUsView : DTDialogBase, IAboutUsView
    {
        private TableLayoutPanel pnlContent;
        private PictureBox picLogo;
        private Label lblProduct;
        private Label lblVersion;
        private LinkLabel lnkLicense;
        private LinkLabel lnkAcknowledgments;
        private Button btnClose;

        /// <summary>
        /// Both events start with an empty delegate, so they can be raised without a null check
        /// even when nobody has subscribed.
        /// </summary>
        public event EventHandler LicenseClicked = delegate { };
        public event EventHandler AcknowledgmentClicked = delegate { };

        public AboutUsView()
        {
            InitializeComponent();
            // The title and version use CurrentUICulture, so numbers in the text follow the user's
            // interface language.
            Title = string.Format(CultureInfo.CurrentUICulture, "About {0}", Resources.lanviRoCaption);
            // The version text comes from Application.ProductVersion at run time, not from a
            // resource.
            lblVersion.Text = string.Format(CultureInfo.CurrentUICulture, "Version {0}", Application.ProductVersion);
        }

        private void lnkLicense_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            LicenseClicked(this, EventArgs.Empty);
        }

        private void lnkAcknowledgments_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            AcknowledgmentClicked(this, EventArgs.Empty);
        }

        #region Component Designer generated code

        /// <summary>
        /// Builds a two-column table: the 48-pixel logo spans the first two rows on the left, and
        /// the name, version, both links and Close are stacked on the right. Close is the
        /// CancelButton, so pressing Escape activates it.
        /// </summary>
        private void InitializeComponent()
        {
            pnlContent = new TableLayoutPanel();
            picLogo = new PictureBox();
            lblProduct = new Label();
            lblVersion = new Label();
            lnkLicense = new LinkLabel();
            lnkAcknowledgments = new LinkLabel();
            btnClose = new Button();
            pnlContent.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)picLogo).BeginInit();
            SuspendLayout();
            // 
            // pnlContent
            // 
            pnlContent.ColumnCount = 2;
            pnlContent.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 70F));
            pnlContent.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlContent.Controls.Add(picLogo, 0, 0);
            pnlContent.Controls.Add(lblProduct, 1, 0);
            pnlContent.Controls.Add(lblVersion, 1, 1);
            pnlContent.Controls.Add(lnkLicense, 1, 2);
            pnlContent.Controls.Add(lnkAcknowledgments, 1, 3);
            pnlContent.Controls.Add(btnClose, 1, 4);
            pnlContent.SetRowSpan(picLogo, 2);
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
            // picLogo
            // 
            picLogo.Image = Resources.lanviRo_48x48;
            picLogo.Name = "picLogo";
            picLogo.Size = new Size(48, 48);
            picLogo.SizeMode = PictureBoxSizeMode.Zoom;
            picLogo.TabStop = false;
            // 
            // lblProduct
            // 
            lblProduct.AutoSize = true;
            lblProduct.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblProduct.Name = "lblProduct";
            lblProduct.Text = Resources.lanviRoCaption;
            // 
            // lblVersion
            // 
            lblVersion.AutoSize = true;
            lblVersion.Margin = new Padding(3, 3, 3, 15);
            lblVersion.Name = "lblVersion";
            // 
            // lnkLicense
            // 
            lnkLicense.AutoSize = true;
            lnkLicense.Name = "lnkLicense";
            lnkLicense.TabIndex = 0;
            lnkLicense.TabStop = true;
            lnkLicense.Text = "End user licence agreement";
            lnkLicense.LinkClicked += lnkLicense_LinkClicked;
            // 
            // lnkAcknowledgments
            // 
            lnkAcknowledgments.AutoSize = true;
            lnkAcknowledgments.Name = "lnkAcknowledgments";
            lnkAcknowledgments.TabIndex = 1;
            lnkAcknowledgments.TabStop = true;
            lnkAcknowledgments.Text = "Acknowledgments";
            lnkAcknowledgments.LinkClicked += lnkAcknowledgments_LinkClicked;
            // 
            // btnClose
            // 
            btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(75, 23);
            btnClose.TabIndex = 2;
            btnClose.Text = Resources.CloseCaption;
            btnClose.UseVisualStyleBackColor = true;
            // 
            // AboutUsView
            // 
            CancelButton = btnClose;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(pnlContent);
            Name = "AboutUsView";
            Size = new Size(380, 200);
            ((System.ComponentModel.ISupportInitialize)picLogo).EndInit();
            pnlContent.ResumeLayout(false);
            pnlContent.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
