/*
 * Draws a capsule-shaped progress bar whose fill width follows Value as a percentage. Each
 * property setter stores its value and invalidates the control, and OnPaint hands the client
 * rectangle, border, value and gradient colors to ProgressBarDrawing.PaintCapsuleWithFill.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// <see cref="Control"/> that mimics the windows 7 progress bar for downloads
    /// </summary>
    public class ProgressBarControl : Control
    {
        /// <summary>
        /// Not range-checked here; the drawing code paints no fill for values of 0 or below.
        /// </summary>
        private int progressPercentage;

        /// <summary>
        /// Exists only so Dispose has a container to dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Color fillStartColor = Color.FromArgb(192, 217, 78);
        private Color fillEndColor = Color.FromArgb(105, 178, 81);

        /// <summary>
        /// Border in pixels; the drawing shrinks the capsule height by twice this amount and
        /// offsets the shadow by it.
        /// </summary>
        private int border = 1;
        public ProgressBarControl()
        {
            this.InitializeComponent();
            // Double buffering with user painting makes each repaint come entirely from OnPaint.
            this.DoubleBuffered = true;
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
            this.UpdateStyles();
        }

        /// <summary>
        /// Percentage filled between 0 and 100
        /// </summary>
        public int Value
        {
            get { return this.progressPercentage; }
            set
            {
                // Invalidate queues a repaint, so the bar redraws with the new value.
                this.progressPercentage = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Color at top of fill gradient
        /// </summary>
        public Color FillStartColor
        {
            get { return this.fillStartColor; }
            set
            {
                this.fillStartColor = value;
                this.Invalidate();
            }
        }
        /// <summary>
        /// Color at bottom of fill gradient
        /// </summary>
        public Color FillEndColor
        {
            get { return this.fillEndColor; }
            set
            {
                this.fillEndColor = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Width of fill border
        /// </summary>
        public int Border
        {
            get { return this.border; }
            set {
                this.border = value;
                this.Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // For example, width 201 with border 1 gives a 200-pixel track, and Value 50 fills
            // (200 - 2) / 100 * 50 = 99 pixels.
            ProgressBarDrawing.PaintCapsuleWithFill(e.Graphics, this.ClientRectangle, this.Border, this.Value, this.FillStartColor, this.FillEndColor);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only managed components are disposed, and only when called from Dispose rather than
            // a finalizer.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
