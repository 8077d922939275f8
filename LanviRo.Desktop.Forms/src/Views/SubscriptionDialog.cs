/*
 * Shows a dialog where the user enters a link to subscribe to, and reports the request through the
 * Subscribe event carrying the text box contents. The button click, Return in the text box and
 * Return on the form or button all run OnSubscriptionClicked, which clears the error label before
 * raising the event. A listener reports back through ShowError and the busy methods. Drag enter
 * and drop on the form are passed on unchanged to Drag and Drop listeners.
 */
using System;
using System.Windows.Forms;
using system_drawing_alpha=System.Drawing;

using LanviRo.Desktop.Interfaces;

namespace LanviRo.Desktop.Views
{
    public sealed partial class SubscriptionDialog : DTDialog, ISubscriptionDialog
    {
        /// <summary>
        /// Each backing delegate starts as an empty delegate, so it can be invoked without a null
        /// check when nothing has subscribed.
        /// </summary>
        private EventHandler<SubscriptionEventArgs> OnSubscribe = delegate {};
        private EventHandler<DragEventArgs> OnDrag = delegate {};
        private EventHandler<DragEventArgs> OnDrop = delegate {};
        
        public SubscriptionDialog()
        {
            InitializeComponent();
            Title = LanviRo.Desktop.Forms.Properties.Resources.SubscriptionDialogCaption;
            ProgressWheel = progressWheel;
        }
        
        public override void OnActivated()
        {
            TryPopulateUrlFromClipboard(txtLink);
        }

        public event EventHandler<SubscriptionEventArgs> Subscribe
        {
            add { OnSubscribe += value; }
            remove { OnSubscribe -= value; }
        }

        public event EventHandler<DragEventArgs> Drag
        {
            add { OnDrag += value; }
            remove { OnDrag -= value; }
        }
        
        public event EventHandler<DragEventArgs> Drop
        {
            add { OnDrop += value; }
            remove { OnDrop -= value; }
        }

        public new void Show()
        {
            TryPopulateUrlFromClipboard(txtLink);
            // Clears an error left from an earlier attempt before the dialog reappears.
            lblError.Text = null;
            ShowModeless();
        }

        void ISubscriptionDialog.ShowError(string message)
        {
            lblError.Text = message;
            // Selecting the whole link lets the user type over it at once.
            txtLink.SelectAll();
        }

        private void OnSubscriptionClicked(object sender, EventArgs e)
        {
            lblError.Text = null;
            OnSubscribe(this, new SubscriptionEventArgs(txtLink.Text));
        }
        
        private void OnPaint(object sender, PaintEventArgs e)
        {
            // The text box has no border of its own, so a grey frame is drawn around it. The white
            // fill is one pixel inside the frame so it doesn't cover it: with X=20 and Width=200,
            // the frame spans 14 to 223 and the fill spans 15 to 222.
            using (system_drawing_alpha::Pen borderPen1 = new system_drawing_alpha::Pen(
                system_drawing_alpha::Color.FromArgb(171, 173, 179), 1.0F))
            {
                e.Graphics.DrawRectangle(borderPen1, txtLink.Location.X - 6,
                                         txtLink.Location.Y - 4, txtLink.Width + 9, txtLink.Height + 7);
                
                e.Graphics.FillRectangle(system_drawing_alpha::Brushes.White, txtLink.Location.X - 5, txtLink.Location.Y - 3,
                    txtLink.Width + 8, txtLink.Height + 6);
                
                // Height - 1 keeps the separator on the panel's last visible row.
                e.Graphics.DrawLine(borderPen1, 0, extendedPanel2.Height - 1, extendedPanel2.Width, extendedPanel2.Height - 1);
            }
        }

        private void txtLink_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode.Equals(Keys.Return))
            {
                OnSubscriptionClicked(this, new SubscriptionEventArgs(txtLink.Text));
            }
        }

        /// <summary>
        /// Wired to both the form and the button: Escape hides the dialog and Return subscribes.
        /// </summary>
        private void ImportView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                Hide();
            }
            else if (e.KeyCode == Keys.Return)
            {
                OnSubscriptionClicked(this, new SubscriptionEventArgs(txtLink.Text));
            }
        }
        
        protected override void OnResize(EventArgs e)
        {
            // Skips the repaint if a resize arrives before InitializeComponent has created panel1.
            if (panel1 != null)
            {
                panel1.Invalidate();
            }

            base.OnResize(e);
        }
        
        private void OnDragEnter(object sender, DragEventArgs e)
        {
            OnDrag(sender, e);
        }

        private void OnDragDrop(object sender, DragEventArgs e)
        {
            OnDrop(sender, e);
        }
        
        public override void ShowBusy()
        {
            // Disables only the button; the base class then shows its busy state.
            btnSubscribe.Enabled = false;
            base.ShowBusy();
        }
        
        public override void HideBusy()
        {
            btnSubscribe.Enabled = true;
            base.HideBusy();
        }

        private void txtLink_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Marks the Return character as handled, since KeyDown has already subscribed on that
            // key. Any other key clears the error because the link is being edited.
            if (e.KeyChar == '\r')
            {
                e.Handled = true;
            }
            else
            {
                lblError.Text = null;
            }
        }
    }
}
