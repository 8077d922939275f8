/*
 * Draws and edits a five-star rating. DrawStars paints a given count into any rectangle. Editing
 * runs as a sequence: TrackMouseDown records the control, tag and star layout and sets a first
 * count; MouseMove then updates the count from a window message's pointer position. Commit,
 * reached through MouseUp or the control's own MouseUp or MouseLeave, raises CommitRatingsChange
 * and unhooks the control. RatingChanged fires each time the count actually changes, and both
 * events carry the tag given at mouse-down.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using Solbenex.Components.Common;
using LanviRo.Desktop.Controls.Properties;

namespace LanviRo.Desktop.Controls
{
    public class StarRatings
    {
        private const int StarSpacing = 2;
        public const int TotalStars = 5;
        private int starCount;
        /// <summary>
        /// Star rectangles in the tracked control's coordinates, filled by TrackMouseDown. Until
        /// then all are empty, with Left at 0.
        /// </summary>
        private readonly Rectangle[] starTrackAreas;
        private object tag;
        private readonly bool useImages;
        /// <summary>
        /// Non-null exactly while a rating drag is in progress; Tracking reads this.
        /// </summary>
        private Control control;

        public static int PreferredHeight
        {
            get { return Resources.Rating_Star.Height; }
        }

        public static int PreferredWidth
        {
            // Counts spacing after every star, the last one too; 16-pixel stars, for example,
            // would give 16*5 + 2*5 = 90.
            get { return Resources.Rating_Star.Width * TotalStars + StarSpacing * TotalStars; }
        }

        private int StarCount
        {
            set
            {
                // Setting the same count again raises nothing, so repeated moves over one star
                // fire RatingChanged once.
                if (starCount != value)
                {
                    starCount = value;
                    ratingChanged(this, new RatingChangedEventArgs(starCount, tag));
                }
            }
        }

        public bool Tracking
        {
            get { return control != null; }
        }

        EventHandler<RatingChangedEventArgs> ratingChanged = delegate { };
        public event EventHandler<RatingChangedEventArgs> RatingChanged
        {
            add { ratingChanged += value; }
            remove { ratingChanged -= value; }
        }
        EventHandler<RatingChangedEventArgs> commitRatingsChange = delegate { };
        public event EventHandler<RatingChangedEventArgs> CommitRatingsChange
        {
            add { commitRatingsChange += value; }
            remove { commitRatingsChange -= value; }
        }

        public StarRatings(bool useImages)
        {
            this.useImages = useImages;
            starTrackAreas = new Rectangle[TotalStars];
        }

        public void DrawStars(Graphics graphics, Rectangle bounds, int starsTodraw, bool selected)
        {
            // Stars are composed on a transparent bitmap the size of bounds and then drawn at
            // bounds in one call, so their areas are computed from a zero origin.
            using (Bitmap bitmapStar = new Bitmap(bounds.Width, bounds.Height))
            {
                using (Graphics graphicsStar = Graphics.FromImage(bitmapStar))
                {
                    graphicsStar.Clear(Color.Transparent);
                    Rectangle[] starAreas = new Rectangle[TotalStars];
                    CalcStarAreas(new Rectangle(0, 0, bounds.Width, bounds.Height), starAreas);
                    for (int ii = 0; ii < TotalStars; ++ii)
                    {
                        if (ii < starsTodraw)
                        {
                            DrawStar(graphicsStar, starAreas[ii], selected);
                        }
                        else
                        {
                            // Unfilled positions show dots only when selected; otherwise drawing
                            // stops after the last filled star.
                            if (!selected) break;
                            DrawDot(graphicsStar, starAreas[ii]);
                        }
                    }
                    graphics.DrawImage(bitmapStar, bounds);
                }
            }
        }

        private static void CalcStarAreas(Rectangle bounds, Rectangle[] starAreas)
        {
            Rectangle rect = bounds;

            int width = Resources.Rating_Star.Width;
            int height = Resources.Rating_Star.Height;

            // The strip is centred in bounds. For example, 16-pixel stars in a 100-pixel-wide
            // bounds give starsWidth 90, x = (100 - 90) / 2 = 5, and a step of 18 per star.
            // Negative offsets are clamped to 0, which pins an oversized strip to the top-left
            // corner.
            int starsWidth = width * TotalStars + StarSpacing * TotalStars;
            int y = (bounds.Height - height) / 2;
            int x = (bounds.Width - starsWidth) / 2;
            if (y < 0)
                y = 0;
            if (x < 0)
                x = 0;
            rect.Y += y;
            rect.X += x;
            for (int ii = 0; ii < TotalStars; ++ii)
            {
                starAreas[ii].X = rect.X;
                starAreas[ii].Y = rect.Y;
                starAreas[ii].Width = width;
                starAreas[ii].Height = height;
                rect.X += width + StarSpacing;
            }
        }

        private void DrawDot(Graphics graphics, Rectangle rectangle)
        {
            if (useImages)
            {
                graphics.DrawImage(Resources.Rating_NoStar, rectangle);
            }
            else
            {
                Point center = new Point(rectangle.Left + (rectangle.Width / 2), rectangle.Top + (rectangle.Height / 2));
                graphics.DrawRectangle(Pens.Black, center.X - 1, center.Y - 1, 2, 2);
            }
        }

        private void DrawStar(Graphics graphics, Rectangle rectangle, bool selected)
        {
            if (useImages)
            {
                graphics.DrawImage(selected ? Resources.Rating_SelectedStar : Resources.Rating_Star, rectangle);
            }
            else
            {
                Brush brush = new SolidBrush(Color.Blue);
                // With five points and a step of 4π/5, every other corner is visited, and the
                // Winding fill turns the crossing outline into a solid star.
                PointF[] points = StarPoints(TotalStars, rectangle);
                using (brush)
                {
                    graphics.FillPolygon(brush, points, FillMode.Winding);
                }
            }
        }

        private static PointF[] StarPoints(int numPoints, Rectangle bounds)
        {
            PointF[] pts = new PointF[numPoints];
            double width = (double)bounds.Width / 2;
            double height = (double)bounds.Height / 2;
            double cx = bounds.X + width;
            double cy = bounds.Y + height;

            double theta = -Math.PI / 2;  // Start at top
            double dTheta = 4 * Math.PI / numPoints;

            for (int i = 0; i < numPoints; i++)
            {
                pts[i] = new PointF((float)(cx + width * Math.Cos(theta)), (float)(cy + height * Math.Sin(theta)));
                theta += dTheta;
            }
            return pts;
        }

        private void OnMouseLeave(object sender, EventArgs e) { Commit(); }

        public bool MouseUp(Message message)
        {
            return Commit();
        }

        private void OnMouseUp(object sender, MouseEventArgs e) { Commit(); }

        private bool Commit()
        {
            // Reports whether a drag was active. The commit event fires before the control
            // reference is cleared, so Tracking is still true inside its handlers.
            bool changed = Tracking;
            if (changed)
            {
                commitRatingsChange(this, new RatingChangedEventArgs(starCount, tag));
            }
            if (control != null)
            {
                control.MouseLeave -= OnMouseLeave;
                control.MouseUp -= OnMouseUp;
                control = null;
            }
            return changed;
        }

        public bool MouseMove(Message message)
        {
            Point point = CommonFunctions.PointFromLParam(message.LParam);
            // Left of the first star means zero stars. Otherwise the count is the index + 1 of the
            // rightmost star whose left edge lies strictly left of the pointer. A pointer exactly
            // on the first star's left edge matches neither branch and keeps the previous count.
            if (point.X < starTrackAreas[0].Left)
            {
                StarCount = 0;
            }
            else
            {
                for (int ii = TotalStars - 1; ii > -1; --ii)
                {
                    if (point.X > starTrackAreas[ii].Left)
                    {
                        StarCount = ii + 1;
                        break;
                    }
                }
            }

            return this.Tracking;
        }

        public void TrackMouseDown(Point click, Rectangle rect, Control controlToTrack, object trackTag)
        {
            // Focus is taken and MouseLeave/MouseUp are hooked so that releasing the button or
            // leaving the control commits; Commit removes both handlers.
            control = controlToTrack;
            control.Focus();
            control.MouseLeave += OnMouseLeave;
            control.MouseUp += OnMouseUp;
            tag = trackTag;
            CalcStarAreas(rect, starTrackAreas);
            // The click sets the first count with the same rightmost-star rule as MouseMove.
            for (int ii = TotalStars - 1; ii > -1; --ii)
            {
                if (click.X > starTrackAreas[ii].Left)
                {
                    StarCount = ii + 1;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Rating is a star count from 0 to TotalStars; Tag is the object passed to TrackMouseDown.
    /// </summary>
    public class RatingChangedEventArgs : EventArgs
    {
        public int Rating { get; private set; }
        public object Tag { get; private set; }

        public RatingChangedEventArgs(int rating, object tag)
        {
            Rating = rating;
            Tag = tag;
        }
    }
}
