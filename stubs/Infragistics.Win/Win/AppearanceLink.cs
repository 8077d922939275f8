// Part of the stand-in for NetAdvantage WinForms appearances: shared code the controls of this
// library use to follow an Appearance and put its colours, font and alignment on a WinForms control.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win
{
    internal static class AppearanceLink
    {
        /// <summary>
        /// Moves the change handler from the old appearance to the new one and returns the new one.
        /// </summary>
        internal static Appearance Swap(Appearance old, Appearance value, EventHandler changed)
        {
            if (old != null)
            {
                old.Changed -= changed;
            }
            if (value != null)
            {
                value.Changed += changed;
            }
            return value;
        }

        /// <summary>
        /// Puts the set colours and font of the appearance on the control. A see-through back
        /// colour is applied only where the control can show one.
        /// </summary>
        internal static void ApplyTo(Control control, Appearance appearance, bool transparentBackColor)
        {
            if (appearance == null)
            {
                return;
            }
            if (!appearance.ForeColor.IsEmpty)
            {
                control.ForeColor = appearance.ForeColor;
            }
            Color back = appearance.BackColor;
            if (!back.IsEmpty && (back.A == 255 || transparentBackColor))
            {
                control.BackColor = back;
            }
            Font font = appearance.ResolveFont(control.Font);
            if (font != control.Font)
            {
                control.Font = font;
            }
        }

        /// <summary>
        /// The content alignment matching a horizontal alignment, keeping the vertical part.
        /// </summary>
        internal static ContentAlignment Align(ContentAlignment current, HAlign h)
        {
            int row;
            switch (current)
            {
                case ContentAlignment.TopLeft:
                case ContentAlignment.TopCenter:
                case ContentAlignment.TopRight:
                    row = 0;
                    break;
                case ContentAlignment.BottomLeft:
                case ContentAlignment.BottomCenter:
                case ContentAlignment.BottomRight:
                    row = 2;
                    break;
                default:
                    row = 1;
                    break;
            }
            ContentAlignment[,] table =
            {
                { ContentAlignment.TopLeft, ContentAlignment.TopCenter, ContentAlignment.TopRight },
                { ContentAlignment.MiddleLeft, ContentAlignment.MiddleCenter, ContentAlignment.MiddleRight },
                { ContentAlignment.BottomLeft, ContentAlignment.BottomCenter, ContentAlignment.BottomRight }
            };
            switch (h)
            {
                case HAlign.Left:
                    return table[row, 0];
                case HAlign.Center:
                    return table[row, 1];
                case HAlign.Right:
                    return table[row, 2];
                default:
                    return current;
            }
        }

        /// <summary>
        /// Fills a rectangle with the appearance's back colours: a vertical blend into BackColor2
        /// when a gradient is set, else the plain BackColor. Returns false when no colour is set.
        /// </summary>
        internal static bool FillBack(Graphics g, Rectangle rect, Appearance appearance)
        {
            if (appearance == null || appearance.BackColor.IsEmpty || rect.Width <= 0 || rect.Height <= 0)
            {
                return false;
            }
            bool gradient = !appearance.BackColor2.IsEmpty && appearance.BackGradientStyle != GradientStyle.Default
                && appearance.BackGradientStyle != GradientStyle.None;
            if (gradient)
            {
                using (var brush = new System.Drawing.Drawing2D.LinearGradientBrush(rect, appearance.BackColor,
                    appearance.BackColor2, System.Drawing.Drawing2D.LinearGradientMode.Vertical))
                {
                    g.FillRectangle(brush, rect);
                }
            }
            else
            {
                using (var brush = new SolidBrush(appearance.BackColor))
                {
                    g.FillRectangle(brush, rect);
                }
            }
            return true;
        }
    }
}
