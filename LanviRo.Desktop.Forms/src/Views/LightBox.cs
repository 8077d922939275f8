using System;
using System.Drawing;
using System.Windows.Forms;
using LanviRo.Desktop.Forms;
using LanviRo.Desktop.Interfaces;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// Shows a LightBoxDialog modally over the main window: the window's area is dimmed by a
    /// translucent cover and the dialog sits in the middle of it until the dialog selects a
    /// state. It lives beside the desktop views because it places itself through the main view,
    /// and in the namespace of LightBoxDialog, where its callers look for it.
    /// </summary>
    public class LightBox
    {
        private const double CoverOpacity = 0.4;

        private readonly IMainFormView mainView;

        public LightBox(IMainFormView mainView)
        {
            this.mainView = mainView;
        }

        /// <summary>
        /// Blocks until the dialog raises StateSelected and returns the dialog's Result. Enter
        /// clicks acceptButton and Escape clicks cancelButton; either may be null. Closing the box
        /// in any other way clicks cancelButton, so the dialog still reports a choice. The dialog
        /// is taken out of the box again before the box goes, so the caller can keep using it.
        /// </summary>
        public TriState ShowLightBox(LightBoxDialog dialog, IButtonControl acceptButton, IButtonControl cancelButton)
        {
            Rectangle area = MainViewArea();
            bool stateSelected = false;

            using (Form cover = CreateCover(area))
            using (Form box = CreateBox(dialog, acceptButton, cancelButton))
            {
                EventHandler<TriStateEventArgs> onStateSelected = (sender, e) =>
                {
                    stateSelected = true;
                    // Closed later, so a state selected while the box is still closing or
                    // opening does not re-enter the form.
                    if (box.IsHandleCreated && !box.IsDisposed)
                        box.BeginInvoke((MethodInvoker)box.Close);
                };
                FormClosingEventHandler onClosing = (sender, e) =>
                {
                    if (!stateSelected && cancelButton != null && e.CloseReason == CloseReason.UserClosing)
                    {
                        e.Cancel = true;
                        cancelButton.PerformClick();
                    }
                };
                EventHandler onDialogResize = (sender, e) => PlaceBox(box, dialog, area);
                // A state chosen before the box was up ends it as soon as it shows.
                EventHandler onShown = (sender, e) =>
                {
                    if (stateSelected)
                        box.Close();
                };

                dialog.StateSelected += onStateSelected;
                dialog.SizeChanged += onDialogResize;
                box.FormClosing += onClosing;
                box.Shown += onShown;
                try
                {
                    PlaceBox(box, dialog, area);
                    cover.Show();
                    box.ShowDialog(cover);
                }
                finally
                {
                    box.Shown -= onShown;
                    box.FormClosing -= onClosing;
                    dialog.SizeChanged -= onDialogResize;
                    dialog.StateSelected -= onStateSelected;
                    box.Controls.Remove(dialog);
                    cover.Close();
                }
            }
            return dialog.Result;
        }

        /// <summary>
        /// The screen area of the main window's content: the area the hosting window reports, or
        /// the main view's own bounds when it is a shown control, or else the primary screen.
        /// </summary>
        private Rectangle MainViewArea()
        {
            var container = mainView as ContentContainer;
            if (container != null && container.WindowSize.Width > 0 && container.WindowSize.Height > 0)
                return container.ViewRect;

            var control = mainView as Control;
            if (control != null && control.IsHandleCreated && control.Visible)
                return control.RectangleToScreen(control.ClientRectangle);

            return Screen.PrimaryScreen.WorkingArea;
        }

        private Form CreateCover(Rectangle area)
        {
            var cover = new Form
                {
                    FormBorderStyle = FormBorderStyle.None,
                    ShowInTaskbar = false,
                    StartPosition = FormStartPosition.Manual,
                    Bounds = area,
                    BackColor = Color.Black,
                    Opacity = CoverOpacity,
                    Text = string.Empty
                };
            var container = mainView as ContentContainer;
            if (container != null)
                container.OwnForm(cover);
            return cover;
        }

        private static Form CreateBox(LightBoxDialog dialog, IButtonControl acceptButton, IButtonControl cancelButton)
        {
            var box = new Form
                {
                    FormBorderStyle = FormBorderStyle.None,
                    ShowInTaskbar = false,
                    StartPosition = FormStartPosition.Manual,
                    BackColor = Color.WhiteSmoke,
                    Text = dialog.Title ?? string.Empty,
                    AcceptButton = acceptButton,
                    CancelButton = cancelButton
                };
            dialog.Location = Point.Empty;
            box.Controls.Add(dialog);
            return box;
        }

        /// <summary>
        /// Sizes the box to the dialog and centres it on the area.
        /// </summary>
        private static void PlaceBox(Form box, Control dialog, Rectangle area)
        {
            Size size = dialog.AutoSize ? dialog.GetPreferredSize(Size.Empty) : dialog.Size;
            size = new Size(Math.Max(size.Width, dialog.Width), Math.Max(size.Height, dialog.Height));
            box.ClientSize = size;
            box.Location = new Point(area.Left + (area.Width - box.Width) / 2,
                                     area.Top + (area.Height - box.Height) / 2);
        }
    }
}
