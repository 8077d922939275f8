using System;
using System.Drawing;
using System.Windows.Forms;
using LanviRo.Desktop.Forms.Properties;

namespace LanviRo.Desktop.Views
{
    /// <summary>
    /// Asks the user to describe a device that was not recognised: maker, model and comments,
    /// filled in with what the device reports. Send raises Send and closes the window.
    /// </summary>
    public class SendDeviceInfoView : Form
    {
        private TableLayoutPanel pnlContent;
        private Label lblInstructions;
        private Label lblManufacturer;
        private TextBox txtManufacturer;
        private Label lblModel;
        private TextBox txtModel;
        private Label lblComments;
        private TextBox txtComments;
        private FlowLayoutPanel pnlButtons;
        private Button btnSend;
        private Button btnCancel;

        public event EventHandler Send = delegate { };

        public SendDeviceInfoView()
        {
            InitializeComponent();
        }

        public string Manufacturer
        {
            get { return txtManufacturer.Text; }
            set { txtManufacturer.Text = value; }
        }

        public string Model
        {
            get { return txtModel.Text; }
            set { txtModel.Text = value; }
        }

        public string Comments
        {
            get { return txtComments.Text; }
            set { txtComments.Text = value; }
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            Send(this, EventArgs.Empty);
            DialogResult = DialogResult.OK;
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            pnlContent = new TableLayoutPanel();
            lblInstructions = new Label();
            lblManufacturer = new Label();
            txtManufacturer = new TextBox();
            lblModel = new Label();
            txtModel = new TextBox();
            lblComments = new Label();
            txtComments = new TextBox();
            pnlButtons = new FlowLayoutPanel();
            btnSend = new Button();
            btnCancel = new Button();
            pnlContent.SuspendLayout();
            pnlButtons.SuspendLayout();
            SuspendLayout();
            // 
            // pnlContent
            // 
            pnlContent.ColumnCount = 2;
            pnlContent.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            pnlContent.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlContent.Controls.Add(lblInstructions, 0, 0);
            pnlContent.Controls.Add(lblManufacturer, 0, 1);
            pnlContent.Controls.Add(txtManufacturer, 1, 1);
            pnlContent.Controls.Add(lblModel, 0, 2);
            pnlContent.Controls.Add(txtModel, 1, 2);
            pnlContent.Controls.Add(lblComments, 0, 3);
            pnlContent.Controls.Add(txtComments, 0, 4);
            pnlContent.Controls.Add(pnlButtons, 0, 5);
            pnlContent.SetColumnSpan(lblInstructions, 2);
            pnlContent.SetColumnSpan(lblComments, 2);
            pnlContent.SetColumnSpan(txtComments, 2);
            pnlContent.SetColumnSpan(pnlButtons, 2);
            pnlContent.Dock = DockStyle.Fill;
            pnlContent.Name = "pnlContent";
            pnlContent.Padding = new Padding(10);
            pnlContent.RowCount = 6;
            pnlContent.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            pnlContent.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            pnlContent.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            pnlContent.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            pnlContent.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            pnlContent.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            pnlContent.TabIndex = 0;
            // 
            // lblInstructions
            // 
            lblInstructions.AutoSize = true;
            lblInstructions.MaximumSize = new Size(380, 0);
            lblInstructions.Margin = new Padding(3, 3, 3, 10);
            lblInstructions.Name = "lblInstructions";
            lblInstructions.Text = "Your device was not recognised. Tell us its maker and model so that a later version can sync with it.";
            // 
            // lblManufacturer
            // 
            lblManufacturer.Anchor = AnchorStyles.Left;
            lblManufacturer.AutoSize = true;
            lblManufacturer.Name = "lblManufacturer";
            lblManufacturer.Text = "Manufacturer";
            // 
            // txtManufacturer
            // 
            txtManufacturer.Dock = DockStyle.Fill;
            txtManufacturer.Name = "txtManufacturer";
            txtManufacturer.TabIndex = 0;
            // 
            // lblModel
            // 
            lblModel.Anchor = AnchorStyles.Left;
            lblModel.AutoSize = true;
            lblModel.Name = "lblModel";
            lblModel.Text = "Model";
            // 
            // txtModel
            // 
            txtModel.Dock = DockStyle.Fill;
            txtModel.Name = "txtModel";
            txtModel.TabIndex = 1;
            // 
            // lblComments
            // 
            lblComments.AutoSize = true;
            lblComments.Margin = new Padding(3, 10, 3, 3);
            lblComments.Name = "lblComments";
            lblComments.Text = "Comments";
            // 
            // txtComments
            // 
            txtComments.Dock = DockStyle.Fill;
            txtComments.Multiline = true;
            txtComments.Name = "txtComments";
            txtComments.ScrollBars = ScrollBars.Vertical;
            txtComments.TabIndex = 2;
            // 
            // pnlButtons
            // 
            pnlButtons.AutoSize = true;
            pnlButtons.Controls.Add(btnCancel);
            pnlButtons.Controls.Add(btnSend);
            pnlButtons.Dock = DockStyle.Fill;
            pnlButtons.FlowDirection = FlowDirection.RightToLeft;
            pnlButtons.Name = "pnlButtons";
            // 
            // btnSend
            // 
            btnSend.Name = "btnSend";
            btnSend.Size = new Size(75, 23);
            btnSend.TabIndex = 3;
            btnSend.Text = Resources.SendCaption;
            btnSend.UseVisualStyleBackColor = true;
            btnSend.Click += btnSend_Click;
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 23);
            btnCancel.TabIndex = 4;
            btnCancel.Text = Resources.CancelCaption;
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // SendDeviceInfoView
            // 
            AcceptButton = btnSend;
            CancelButton = btnCancel;
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(420, 320);
            Controls.Add(pnlContent);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SendDeviceInfoView";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = Resources.DeviceTellUsMore;
            pnlButtons.ResumeLayout(false);
            pnlContent.ResumeLayout(false);
            pnlContent.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
