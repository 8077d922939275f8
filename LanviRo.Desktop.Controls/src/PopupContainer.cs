using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// A borderless pop-up that shows one control (an enlarged album picture, for example) next to
    /// a screen point. Show blocks until the pop-up closes, which happens when it loses focus, when
    /// it is hidden or on Escape. While it opens, FormAnimationStep reports the progress of the
    /// opening animation from 0 to 1 over AnimationSpeed milliseconds.
    /// </summary>
    public class PopupContainer : Form
    {
        private const int AnimationInterval = 20;

        private readonly Control content;
        private readonly Control owner;
        private readonly Timer animationTimer;
        private DateTime animationStart;

        public event EventHandler<FormAnimationEventArgs> FormAnimationStep = delegate { };
        public event EventHandler DropDownClosed = delegate { };

        public PopupContainer(Control content, Control owner)
        {
            this.content = content;
            this.owner = owner;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            KeyPreview = true;
            AnimationSpeed = 150;
            HorizontalPlacement = ePlacement.BottomRight;

            content.Location = Point.Empty;
            ClientSize = content.Size;
            Controls.Add(content);

            animationTimer = new Timer { Interval = AnimationInterval };
            animationTimer.Tick += OnAnimationTick;
        }

        /// <summary>
        /// Length of the opening animation in milliseconds.
        /// </summary>
        public int AnimationSpeed { get; set; }

        /// <summary>
        /// Where the pop-up opens relative to the point given to Show: BottomRight puts its
        /// top-left corner on the point, TopLeft its bottom-right corner, and so on.
        /// </summary>
        public ePlacement HorizontalPlacement { get; set; }

        /// <summary>
        /// Shows the pop-up at the screen point, kept inside that screen's working area, and
        /// returns when it has closed.
        /// </summary>
        public void Show(Point screenLocation)
        {
            Point location = screenLocation;
            if ((HorizontalPlacement & ePlacement.Left) == ePlacement.Left)
                location.X -= Width;
            if ((HorizontalPlacement & ePlacement.Top) == ePlacement.Top)
                location.Y -= Height;

            Rectangle workingArea = Screen.FromPoint(screenLocation).WorkingArea;
            location.X = Math.Max(workingArea.Left, Math.Min(location.X, workingArea.Right - Width));
            location.Y = Math.Max(workingArea.Top, Math.Min(location.Y, workingArea.Bottom - Height));
            Location = location;

            ShowDialog(owner != null ? owner.FindForm() : null);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            animationStart = DateTime.Now;
            FormAnimationStep(this, new FormAnimationEventArgs(AnimationSpeed > 0 ? 0f : 1f));
            if (AnimationSpeed > 0)
                animationTimer.Start();
        }

        private void OnAnimationTick(object sender, EventArgs e)
        {
            float progress = (float)((DateTime.Now - animationStart).TotalMilliseconds / AnimationSpeed);
            if (progress >= 1f)
            {
                progress = 1f;
                animationTimer.Stop();
            }
            FormAnimationStep(this, new FormAnimationEventArgs(progress));
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);
            Close();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                Close();
            base.OnKeyDown(e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            animationTimer.Stop();
            // The content belongs to the caller, who disposes it in DropDownClosed.
            Controls.Remove(content);
            base.OnFormClosed(e);
            DropDownClosed(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                animationTimer.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Progress of a pop-up's opening animation, from 0 to 1.
    /// </summary>
    public class FormAnimationEventArgs : EventArgs
    {
        public float Progress { get; private set; }

        public FormAnimationEventArgs(float progress)
        {
            Progress = progress;
        }
    }
}
