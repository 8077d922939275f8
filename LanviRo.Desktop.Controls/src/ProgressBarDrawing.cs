using System;
using System.Linq;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// Graphics class for drawing a progress bar
    /// </summary>
    public static class ProgressBarDrawing
    {
        // fill colors
        private static readonly Color PressedStartColor = Color.FromArgb(145, 145, 145);
        private static readonly Color PressedEndColor = Color.FromArgb(155, 155, 155);
        private static readonly Color BottomBorderColor = Color.FromArgb(240, 240, 240);
        private static readonly Color TopBorderColor = Color.FromArgb(89, 89, 89);

        [SuppressMessage("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow", MessageId = "2*border")]
        public static void PaintCapsuleWithFill(Graphics graphics, Rectangle clip, int border, int progressPercentage, Color fillStartColor, Color fillEndColor)
        {
            // The caller's smoothing mode is restored on both exit paths.
            SmoothingMode previousSmoothingMode = graphics.SmoothingMode;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // A half-pixel shift and one pixel less width keep antialiased edges inside the client
            // area. A 200x20 clip with border 1 gives width 199, height 18 and radius 9.
            float width = clip.Width - 1;
            float height = clip.Height - (2 * border);
            var x = clip.X - .5F;
            var y = clip.Y - .5F;

            float radius = height / 2;
            // We'll draw two capsules: an inner one, and a slightly larger shadow one.
            RectangleF innerCapsule = new RectangleF(x, y, width, height);
            // Same size as the inner capsule but shifted down by border, so only its lower rim
            // shows.
            RectangleF shadowCapsule = new RectangleF(x, y + border, width, height);

            GraphicsPath path = ExtendedGraphics.RoundRect(innerCapsule, radius);
            GraphicsPath shadowPath = ExtendedGraphics.RoundRect(shadowCapsule, radius);

            // Shadow, mitigated using the difference between the outer and inner capsule
            using (var fillBrush = new SolidBrush(BottomBorderColor))
            {
                graphics.FillPath(fillBrush, shadowPath);
            }

            // The button proper
            using (var fillBrush = new LinearGradientBrush(innerCapsule, PressedStartColor, PressedEndColor, LinearGradientMode.Vertical))
            {
                graphics.FillPath(fillBrush, path);
            }

            var innerCapsuleUpperHalf = new RectangleF(innerCapsule.Location, new SizeF(width, radius));

            // Next fill the highlight - this is the 'top' inside border
            using (Brush fillBrush = new SolidBrush(TopBorderColor))
            {
                // Clipping to the upper half restricts the dark rim to the top edge.
                graphics.Clip = new Region(innerCapsuleUpperHalf);
                graphics.FillPath(fillBrush, Difference(shadowPath, path, FillMode.Alternate));
                graphics.ResetClip();
            }
            // With no progress, only the empty track is drawn.
            if (progressPercentage <= 0)
            {
                graphics.SmoothingMode = previousSmoothingMode;
                return;
            }

            var innerHeight = height - (border);
            // Fill width is proportional to the inset track. Width 199 with border 1 at 50% gives
            // (197/100)*50 = 98.5.
            var innerWidth = (((width - 2 * border) / 100) * progressPercentage);
            var innerRadius = innerHeight / 2;

            RectangleF progressCapsule = new RectangleF(x + border, y + border, innerWidth, innerHeight);

            // Only the left end is rounded, so a partial fill ends flat on the right.
            GraphicsPath pathProgress = ExtendedGraphics.RoundRect(progressCapsule, innerRadius, Corners.LeftSide);

            // next fill the progress

            using (Brush fillBrush = new LinearGradientBrush(innerCapsule, fillStartColor, fillEndColor, LinearGradientMode.Vertical))
            {
                graphics.FillPath(fillBrush, pathProgress);
            }
            graphics.SmoothingMode = previousSmoothingMode;
        }

        /// <summary>
        /// Builds the difference of two paths.
        /// </summary>
        /// <param name="innerPath">part of difference</param>
        /// <param name="outerPath">part of difference</param>
        /// <param name="fillMode">FillMode for created path, can be <see cref="FillMode.Alternate"/> or <see cref="FillMode.Winding"/> </param>
        /// <returns>the difference of the two paths</returns>
        private static GraphicsPath Difference(GraphicsPath innerPath, GraphicsPath outerPath, FillMode fillMode)
        {
            GraphicsPath returnPath = new GraphicsPath() { FillMode = fillMode };
            returnPath.AddPath(innerPath, false);
            // Reversing the first path makes the two subpaths wind in opposite directions. The
            // shared area then cancels in both fill modes, and only the non-overlapping band is
            // filled.
            returnPath.Reverse();
            returnPath.AddPath(outerPath, false);
            return returnPath;
        }
    }
}
