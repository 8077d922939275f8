/*
 * Builds GDI+ outline paths for rectangles with selectable rounded corners and for a rectangle
 * with a pointed left end, and draws them with anti-aliasing. The drawing methods set
 * SmoothingMode on the caller's Graphics, which stays set after they return, then build a path,
 * stroke or fill it, and dispose it. Corner choice comes from Corners flags tested bit by bit. The
 * outer-stroke helpers first shrink the area by one unit on every side so the outline lands inside
 * it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace LanviRo.Desktop.Controls
{
    public static class ExtendedGraphics
    {
        public static void RoundRect(Graphics graphics, Pen outlinePen, RectangleF rectangle, float radius, Color startColor, Color endColor)
        {
            if (null == graphics) throw new ArgumentNullException("graphics");
            // An empty end colour makes the vertical gradient run from startColor to itself, which
            // gives a solid fill.
            if (endColor == Color.Empty) endColor = startColor;

            graphics.SmoothingMode = SmoothingMode.AntiAlias;

            using (var path = RoundRect(rectangle, radius, Corners.AllCorners))
            {
                // The outline is stroked before the fill, so the fill paints over the part of the
                // stroke that lies inside the path.
                graphics.DrawPath(outlinePen, path);
                using (var brush = new LinearGradientBrush(rectangle, startColor, endColor, LinearGradientMode.Vertical))
                {
                    graphics.FillPath(brush, path);
                }
            }
        }

        public static GraphicsPath MakeOuterStrokePath(RectangleF rectangle, float cornerRadius, Corners corners)
        {
            // RectangleF is a struct, so these edits change only the local copy; a 100 by 40
            // rectangle at 0,0 becomes 98 by 38 at 1,1.
            rectangle.X += 1;
            rectangle.Y += 1;
            rectangle.Width -= 2;
            rectangle.Height -= 2;
            return RoundRect(rectangle, cornerRadius, corners);
        }

        public static GraphicsPath MakeOuterStrokePath(RectangleF rectangle, float cornerRadius)
        {
            rectangle.X += 1;
            rectangle.Y += 1;
            rectangle.Width -= 2;
            rectangle.Height -= 2;
            return RoundRect(rectangle, cornerRadius, Corners.AllCorners);
        }

        public static void DrawOuterStroke(Graphics graphics, RectangleF rectangle, Pen outlinePen, float cornerRadius)
        {
            DrawOuterStroke(graphics, rectangle, outlinePen, cornerRadius, Corners.AllCorners);
        }

        public static void DrawOuterStroke(Graphics graphics, RectangleF rectangle, Pen outlinePen, float cornerRadius, Corners corners)
        {
            if (null == graphics) throw new ArgumentNullException("graphics");
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            using (var path = MakeOuterStrokePath(rectangle, cornerRadius, corners))
                graphics.DrawPath(outlinePen, path);
        }

        /// <summary>
        /// Only the bounds of shape are used: the drawn outline is a RoundedArrow fitted to those
        /// bounds shrunk by one unit per side, not shape itself.
        /// </summary>
        public static void DrawOuterStroke(Graphics graphics, GraphicsPath shape, Pen outlinePen, float cornerRadius)
        {
            if (null == graphics) throw new ArgumentNullException("graphics");
            graphics.SmoothingMode = SmoothingMode.AntiAlias;

            var bounds = shape.GetBounds();
            bounds.X += 1;
            bounds.Y += 1;
            bounds.Width -= 2;
            bounds.Height -= 2;

            using (var path = RoundedArrow(bounds, cornerRadius))
            {
                graphics.DrawPath(outlinePen, path);
            }
        }

        public static GraphicsPath RoundRect(RectangleF rectangle, float radius)
        {
            return RoundRect(rectangle, radius, Corners.AllCorners);
        }

        /// <summary>
        /// Each corner is one segment, added clockwise from the top left, and GDI+ joins
        /// consecutive segments of an open figure with a straight line, so those joins form the
        /// straight edges. A rounded corner is a Bezier that starts radius away from the corner on
        /// one edge, has both control points on the corner, and ends radius away on the next edge.
        /// An unrounded corner is two lines that meet at the corner.
        /// </summary>
        public static GraphicsPath RoundRect(RectangleF rectangle, float radius, Corners roundedCorners)
        {
            float x = rectangle.X;
            float y = rectangle.Y;
            float width = rectangle.Width;
            float height = rectangle.Height;

            var path = new GraphicsPath();

            if ((roundedCorners & Corners.LeftTop) != 0)
                path.AddBezier(x, y + radius, x, y, x + radius, y, x + radius, y);
            else
            {
                path.AddLine(x, y + radius, x, y);
                path.AddLine(x, y, x + radius, y);
            }

            if ((roundedCorners & Corners.RightTop) != 0)
                path.AddBezier(x + width - radius, y, x + width, y, x + width, y + radius, x + width, y + radius);
            else
            {
                path.AddLine(x + width - radius, y, x + width, y);
                path.AddLine(x + width, y, x + width, y + radius);
            }

            if ((roundedCorners & Corners.RightBottom) != 0)
                path.AddBezier(x + width, y + height - radius, x + width, y + height, x + width - radius, y + height,
                               x + width - radius, y + height);
            else
            {
                path.AddLine(x + width, y + height - radius, x + width, y + height);
                path.AddLine(x + width, y + radius, x + width, y + height);
            }

            if ((roundedCorners & Corners.LeftBottom) != 0)
                path.AddBezier(x + radius, y + height, x, y + height, x, y + height - radius, x, y + height - radius);
            else
            {
                path.AddLine(x + radius, y + height, x, y + height);
                path.AddLine(x, y + height, x, y + radius);
            }

            // Closing the figure adds the left edge from the last corner back to the start at x, y
            // + radius.
            path.CloseFigure();

            return path;
        }

        /// <summary>
        /// Builds a shape whose left end is a point at mid-height, with the right corners rounded
        /// by Bezier curves when radius is positive.
        /// </summary>
        public static GraphicsPath RoundedArrow(RectangleF rectangle, float radius)
        {
            float x = rectangle.X;
            float y = rectangle.Y;
            float width = rectangle.Width;
            float height = rectangle.Height;

            var path = new GraphicsPath();

            // The point's slanted edges run at 45 degrees over half the height; for a 100 by 20
            // rectangle at 0,0 the tip is at 0,10 and the top edge starts at 10,0.
            float inc = height/2;

            path.AddLine(x, y + inc, x + inc, y);

            bool fillRadius = radius > 0;
            
            if (fillRadius)
                path.AddBezier(x + width - radius, y, x + width, y, x + width, y + radius, x + width, y + radius);
            else
            {
                path.AddLine(x + width - radius, y, x + width, y);
                path.AddLine(x + width, y, x + width, y + radius);
            }

            if (fillRadius)
                path.AddBezier(x + width, y + height - radius, x + width, y + height, x + width - radius, y + height,
                               x + width - radius, y + height);
            else
            {
                path.AddLine(x + width, y + height - radius, x + width, y + height);
                path.AddLine(x + width, y + radius, x + width, y + height);
            }

            path.AddLine(x + inc, y + height, x, y + inc);

            path.CloseFigure();

            return path;
        }

        /// <summary>
        /// Insets the rectangle by penWidth on each side, then traces the right side top to bottom
        /// and the left side bottom to top, so the top and bottom edges come from the implicit
        /// joins and CloseFigure. A side with neither corner rounded is one full-height line.
        /// Otherwise each corner on that side is either a quarter arc of diameter 2 * borderRadius
        /// or a straight half-height line that meets the other corner's segment at mid-height.
        /// </summary>
        public static GraphicsPath CreateRoundRectanglePath(Rectangle drawRect, float borderRadius, float penWidth, Corners roundedCorners)
        {
            float drawRectLeftEdge = drawRect.Left + penWidth;
            float drawRectTopEdge = drawRect.Top + penWidth;
            // Width and height lose the pen width twice, once per side; a 100 by 40 rectangle at
            // 0,0 with penWidth 1 gives left 1, top 1, width 98, height 38.
            float drawRectWidth = drawRect.Width - 2 * penWidth;
            float drawRectHeight = drawRect.Height - 2 * penWidth;


            var roundedRectanglePath = new GraphicsPath();

            bool roundedCornerRT = ((roundedCorners & Corners.RightTop) == 0) ? false : true;
            bool roundedCornerRB = ((roundedCorners & Corners.RightBottom) == 0) ? false : true;
            bool roundedCornerLT = ((roundedCorners & Corners.LeftTop) == 0) ? false : true;
            bool roundedCornerLB = ((roundedCorners & Corners.LeftBottom) == 0) ? false : true;

            if (!roundedCornerRT && !roundedCornerRB)
            {
                roundedRectanglePath.AddLine(drawRectLeftEdge + drawRectWidth, drawRectTopEdge,
                                             drawRectLeftEdge + drawRectWidth, drawRectTopEdge + drawRectHeight);
            }
            else
            {
                // GDI+ angles run clockwise from the positive x axis, so a sweep from 270 to 360
                // is the arc from the top edge to the right edge.
                if (roundedCornerRT)
                    roundedRectanglePath.AddArc(
                        drawRectLeftEdge + drawRectWidth - borderRadius * 2, drawRectTopEdge,
                        borderRadius * 2, borderRadius * 2, 270F, 90F);
                else
                    roundedRectanglePath.AddLine(drawRectLeftEdge + drawRectWidth, drawRectTopEdge,
                                                 drawRectLeftEdge + drawRectWidth, drawRectTopEdge + drawRectHeight / 2);

            
                if (roundedCornerRB)
                    roundedRectanglePath.AddArc(
                        drawRectLeftEdge + drawRectWidth - borderRadius * 2,
                        drawRectTopEdge + drawRectHeight - borderRadius * 2, borderRadius * 2, borderRadius * 2, 0F, 90F);
                else
                    roundedRectanglePath.AddLine(drawRectLeftEdge + drawRectWidth, drawRectTopEdge + drawRectHeight / 2,
                                                 drawRectLeftEdge + drawRectWidth, drawRectTopEdge + drawRectHeight);
            
            }

            if (!roundedCornerLT && !roundedCornerLB)
                roundedRectanglePath.AddLine(drawRectLeftEdge, drawRectTopEdge + drawRectHeight, drawRectLeftEdge,
                                             drawRectTopEdge);
            else
            {
                // The left side runs upwards, so the bottom-left arc sweeps 90 to 180 before the
                // top-left arc sweeps 180 to 270.
                if (roundedCornerLB)
                    roundedRectanglePath.AddArc(
                        drawRectLeftEdge, drawRectTopEdge + drawRectHeight - borderRadius * 2, borderRadius * 2,
                        borderRadius * 2, 90F, 90F);
                else
                    roundedRectanglePath.AddLine(drawRectLeftEdge, drawRectTopEdge + drawRectHeight, drawRectLeftEdge,
                                                 drawRectTopEdge + drawRectHeight / 2);

                if (roundedCornerLT)
                    roundedRectanglePath.AddArc(drawRectLeftEdge, drawRectTopEdge, borderRadius*2, borderRadius*2, 180F,
                                                90F);
                else
                    roundedRectanglePath.AddLine(drawRectLeftEdge, drawRectTopEdge + drawRectHeight / 2,
                                                 drawRectLeftEdge, drawRectTopEdge);
                
            }
            roundedRectanglePath.CloseFigure();

            return roundedRectanglePath;
        }
    }
}
