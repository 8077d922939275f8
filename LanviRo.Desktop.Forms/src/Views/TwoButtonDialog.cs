/*
 * Shows a message on the light-box backdrop with up to two buttons and an optional checkbox. All
 * constructors funnel into the five-argument one, where a null text hides the left button or the
 * checkbox. A button click reports TriState.Left or TriState.Right through OnStateSelected.
 * Ticking the box raises OptionSelected, and OptionChecked reads the box at any time.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// A light-box dialog with a message, one or two buttons and, when given its text, a checkbox
    /// option. The left button selects TriState.Left and the right one TriState.Right. A dialog
    /// made with one button label shows only the right button. It lives beside the desktop views,
    /// in the namespace of LightBoxDialog, where its callers look for it.
    /// </summary>
    public class TwoButtonDialog : LightBoxDialog
    {
        private IContainer components;
        private ExtendedTableLayoutPanel pnlContent;
        private ExtendedTableLayoutPanel pnlBottom;
        private Label lblMessage;
        private CheckBox chkOption;
        public ExtendedButton btnLeft;
        public ExtendedButton btnRight;

        /// <summary>
        /// Raised each time the checkbox option is ticked or cleared.
        /// </summary>
        public event EventHandler OptionSelected = delegate { };

        /// <summary>
        /// The single label goes to the right button, and the null left text hides the left button.
        /// </summary>
        public TwoButtonDialog(string title, string message, string buttonLabel)
            : this(title, message, null, buttonLabel, null)
        {
        }

        public TwoButtonDialog(string title, string message, string leftButtonText, string rightButtonText)
            : this(title, message, leftButtonText, rightButtonText, null)
        {
        }

        public TwoButtonDialog(string title, string message, string leftButtonText, string rightButtonText, string checkOptionText)
        {
            InitializeComponent();
            Title = title;
            lblMessage.Text = message;
            btnLeft.Text = leftButtonText;
            // Only the left button can be hidden; the right button is always shown, even when its
            // text is null.
            btnLeft.Visible = leftButtonText != null;
            btnRight.Text = rightButtonText;
            chkOption.Text = checkOptionText;
            chkOption.Visible = checkOptionText != null;
        }

        public bool OptionChecked
        {
            get { return chkOption.Checked; }
        }

        /// <summary>
        /// components is the Container created in InitializeComponent; the base call handles the
        /// rest of the control tree.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void btnLeft_Click(object sender, EventArgs e)
        {
            OnStateSelected(TriState.Left);
        }

        private void btnRight_Click(object sender, EventArgs e)
        {
            OnStateSelected(TriState.Right);
        }

        private void chkOption_CheckedChanged(object sender, EventArgs e)
        {
            // Fires for both ticking and clearing, so handlers must read OptionChecked to learn
            // the new state. The empty default delegate means no null check is needed.
            OptionSelected(this, EventArgs.Empty);
        }

        /// <summary>
        /// Message, checkbox and button row are stacked in one column placed at the front of the
        /// backdrop's children. In pnlBottom the first column takes all spare width, pushing both
        /// buttons to the right edge. A hidden left button therefore leaves the right one alone at
        /// the edge.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            pnlContent = new ExtendedTableLayoutPanel();
            lblMessage = new Label();
            chkOption = new CheckBox();
            pnlBottom = new ExtendedTableLayoutPanel();
            btnLeft = new ExtendedButton();
            btnRight = new ExtendedButton();
            pnlBackdrop.SuspendLayout();
            pnlContent.SuspendLayout();
            pnlBottom.SuspendLayout();
            SuspendLayout();
            // 
            // pnlBackdrop
            // 
            pnlBackdrop.AutoSize = true;
            pnlBackdrop.Controls.Add(pnlContent);
            pnlBackdrop.Controls.SetChildIndex(pnlContent, 0);
            // 
            // pnlContent
            // 
            pnlContent.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            pnlContent.AutoSize = true;
            pnlContent.ColumnCount = 1;
            pnlContent.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlContent.Controls.Add(lblMessage, 0, 0);
            pnlContent.Controls.Add(chkOption, 0, 1);
            pnlContent.Controls.Add(pnlBottom, 0, 2);
            pnlContent.Location = new Point(0, 32);
            pnlContent.Margin = new Padding(0);
            pnlContent.Name = "pnlContent";
            pnlContent.RowCount = 3;
            pnlContent.RowStyles.Add(new RowStyle());
            pnlContent.RowStyles.Add(new RowStyle());
            pnlContent.RowStyles.Add(new RowStyle());
            pnlContent.Size = new Size(526, 99);
            pnlContent.TabIndex = 1;
            // 
            // lblMessage
            // 
            lblMessage.AutoSize = true;
            lblMessage.Font = new Font("Microsoft Sans Serif", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
            lblMessage.ForeColor = Color.FromArgb(64, 64, 64);
            lblMessage.Margin = new Padding(10, 12, 10, 0);
            lblMessage.MaximumSize = new Size(506, 0);
            lblMessage.Name = "lblMessage";
            lblMessage.TabIndex = 0;
            lblMessage.UseMnemonic = false;
            // 
            // chkOption
            // 
            chkOption.AutoSize = true;
            chkOption.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, 0);
            chkOption.ForeColor = Color.FromArgb(64, 64, 64);
            chkOption.Margin = new Padding(10, 10, 10, 0);
            chkOption.Name = "chkOption";
            chkOption.TabIndex = 1;
            chkOption.UseVisualStyleBackColor = false;
            chkOption.BackColor = Color.Transparent;
            chkOption.CheckedChanged += chkOption_CheckedChanged;
            // 
            // pnlBottom
            // 
            pnlBottom.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            pnlBottom.AutoSize = true;
            pnlBottom.BackColor = Color.Transparent;
            pnlBottom.ColumnCount = 3;
            pnlBottom.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            pnlBottom.ColumnStyles.Add(new ColumnStyle());
            pnlBottom.ColumnStyles.Add(new ColumnStyle());
            pnlBottom.Controls.Add(btnLeft, 1, 0);
            pnlBottom.Controls.Add(btnRight, 2, 0);
            pnlBottom.Margin = new Padding(0);
            pnlBottom.Name = "pnlBottom";
            pnlBottom.RowCount = 1;
            pnlBottom.RowStyles.Add(new RowStyle());
            pnlBottom.TabIndex = 2;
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
            btnLeft.EmbossedText = true;
            btnLeft.FlatAppearance.BorderSize = 0;
            btnLeft.FlatAppearance.MouseDownBackColor = Color.Transparent;
            btnLeft.FlatAppearance.MouseOverBackColor = Color.Transparent;
            btnLeft.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnLeft.Margin = new Padding(20, 10, 0, 10);
            btnLeft.MinimumSize = new Size(70, 26);
            btnLeft.Name = "btnLeft";
            btnLeft.TabIndex = 3;
            btnLeft.ToggleState = State.Normal;
            btnLeft.UseVisualStyleBackColor = true;
            btnLeft.Click += btnLeft_Click;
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
            btnRight.EmbossedText = true;
            btnRight.FlatAppearance.BorderSize = 0;
            btnRight.FlatAppearance.MouseDownBackColor = Color.Transparent;
            btnRight.FlatAppearance.MouseOverBackColor = Color.Transparent;
            btnRight.Font = new Font("Microsoft Sans Serif", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            btnRight.Margin = new Padding(10);
            btnRight.MinimumSize = new Size(60, 26);
            btnRight.Name = "btnRight";
            btnRight.TabIndex = 4;
            btnRight.ToggleState = State.Normal;
            btnRight.UseVisualStyleBackColor = true;
            btnRight.Click += btnRight_Click;
            // 
            // TwoButtonDialog
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            AutoSize = true;
            BackColor = Color.Transparent;
            Name = "TwoButtonDialog";
            Size = new Size(526, 131);
            pnlBackdrop.ResumeLayout(false);
            pnlBackdrop.PerformLayout();
            pnlContent.ResumeLayout(false);
            pnlContent.PerformLayout();
            pnlBottom.ResumeLayout(false);
            pnlBottom.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
