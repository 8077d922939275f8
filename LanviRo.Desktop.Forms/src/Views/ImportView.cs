/*
 * A modeless dialog collects a link and hands it to subscribers rather than importing it itself.
 * The button, or Return in the text box or on the dialog, raises Import with the box's text.
 * Subscribers report back through ShowError, ShowBusy and HideBusy. Drag events are passed on
 * unchanged, and TryPopulateUrlFromClipboard runs on the link box both on Show and on each
 * activation.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LanviRo.Desktop.Classes;
using LanviRo.Desktop.Themes;

namespace LanviRo.Desktop.Views
{
    public partial class ImportView : DTDialog
    {
        public ImportView()
        {
            InitializeComponent();

            // Must follow InitializeComponent, which creates progressWheel; before that the field
            // is null.
            ProgressWheel = progressWheel;
            lblInstruction.Text = Forms.Properties.Resources.ImportInstruction;
            Title = Forms.Properties.Resources.ImportDialogCaption;
        }

        // Events

        public event EventHandler<ImportEventArgs> Import = (d, e) => { };
        /// <summary>
        /// Each event starts with an empty handler, so it can be raised without a null check even
        /// with no subscribers.
        /// </summary>
        public event EventHandler<DragEventArgs> Drag = (d, e) => { };
        public event EventHandler<DragEventArgs> Drop = (d, e) => { };

        // Properties

        public string ImportLink { get { return txtLink.Text; } set { txtLink.Text = value; } }

        // Methods

        public void Show()
        {
            TryPopulateUrlFromClipboard(txtLink);

            // Clears any error left from the previous time the dialog was shown.
            lblError.Text = null;
            ShowModeless();
        }
        
        public void ShowError(string message)
        {
            lblError.Text = message;
            txtLink.SelectAll();
        }

        private void importButton_Click(object sender, EventArgs e)
        {
            // The sender is null, so handlers must not rely on it.
            Import(null, new ImportEventArgs(txtLink.Text));
        }

        public override void OnActivated()
        {
            TryPopulateUrlFromClipboard(txtLink);
        }

        /// <summary>
        /// Runs for extendedPanel2, the parent of txtLink, so txtLink's location is in this panel's
        /// coordinates. The box has no border of its own, so a grey outline is drawn at X-6, and
        /// then a white fill from X-5 that is one pixel narrower, leaving the outline's left and
        /// top edges showing.
        /// </summary>
        private void OnPaint(object sender, PaintEventArgs e)
        {
            Color color = Color.FromArgb(171, 173, 179);
            using (Pen pen = new Pen(color))
            {
                e.Graphics.DrawRectangle(
                    pen,
                    txtLink.Location.X - 6,
                    txtLink.Location.Y - 4,
                    txtLink.Width + 9,
                    txtLink.Height + 7);
                e.Graphics.FillRectangle(
                    Brushes.White,
                    txtLink.Location.X - 5,
                    txtLink.Location.Y - 3,
                    txtLink.Width + 8,
                    txtLink.Height + 6);
                // Separator along the bottom edge of the panel.
                e.Graphics.DrawLine(pen, 0, extendedPanel2.Height - 1, extendedPanel2.Width, extendedPanel2.Height - 1);
            }
        }

        private void txtLink_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode.Equals(Keys.Return))
            {
                importButton_Click(btnImport, EventArgs.Empty);
            }
        }

        private void ImportView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                Hide();
                return;
            }

            // go ahead and import just like if enter was pressed in the text box
            if (e.KeyCode == Keys.Return)
            {
                importButton_Click(btnImport, EventArgs.Empty);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            // Guards against a resize arriving before InitializeComponent has created importPanel.
            if (importPanel != null)
            {
                importPanel.Invalidate();
            }

            base.OnResize(e);
        }

        private void OnDragEnter(object sender, DragEventArgs e)
        {
            Drag(sender, e);
        }

        private void OnDragDrop(object sender, DragEventArgs e)
        {
            Drop(sender, e);
        }

        public override void ShowBusy()
        {
            btnImport.Enabled = false;
            base.ShowBusy();
        }

        public override void HideBusy()
        {
            btnImport.Enabled = true;
            base.HideBusy();
        }

        private void txtLink_KeyPress(object sender, KeyPressEventArgs e)
        {
            // KeyDown has already started the import for Return. Returning here keeps any error
            // that ShowError set during that import from being cleared.
            if (e.KeyChar == (char)13)
            {
                e.Handled = true;
                return;
            }

            lblError.Text = null;
        }
    }
}
