/*
 * Draws a pie-chart callout: a leader line from the middle of a wedge's outer edge straight out by
 * Orbit, then 50 units horizontally away from the centre, plus two text blocks placed at the
 * line's end. The constructor builds the line geometry once through Init and DrawLine. These also
 * set the side flags and end point that the lazily created SuperText and SubText read for
 * placement. Both text blocks bind their opacity to the tip, so the starting opacity of 0 hides
 * all three until it is raised.
 */
namespace LanviRo.Light.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Windows.Controls;

    public class PiePieceTip : Shape
    {
        /// <summary>
        /// Wedge that supplies the angles, radius, centre, value and name used to build the line
        /// and the text.
        /// </summary>
        private PiePiece piePiece;

        private static readonly FontWeight FONT_WEIGHT = FontWeights.Medium;
        private const double FONT_SIZE = 13;
        private static readonly SolidColorBrush FOREGROUND_BRUSH = new SolidColorBrush(Color.FromRgb(72,72,72));

        /// <summary>
        /// Set by DrawLine from where the leader ends relative to the centre; a west tip starts its
        /// text at the base point, an east tip ends its text there.
        /// </summary>
        private bool isWest;
        private bool isNorth;

        /// <summary>
        /// End of the horizontal segment, shifted along with the line in Init; both text blocks are
        /// anchored to it.
        /// </summary>
        private Point basePoint;

        private StreamGeometry line;
        private Pen pen;

        private TextBlock superText;
        private TextBlock subText;

        public static readonly DependencyProperty OrbitProperty =
            DependencyProperty.Register("OrbitProperty", typeof (double), typeof (PiePieceTip),
                                        new FrameworkPropertyMetadata((double) 0,
                                                                      FrameworkPropertyMetadataOptions.AffectsMeasure |
                                                                      FrameworkPropertyMetadataOptions.AffectsRender));


        public double Orbit
        {
            get { return (double) GetValue(OrbitProperty); }
            set { SetValue(OrbitProperty, value); }
        }

        public PiePieceTip (PiePiece piece)
        {
            piePiece = piece;
            Opacity = 0;
            // Set before Init because DrawLine reads Orbit; the frozen geometry keeps this length
            // afterwards.
            Orbit = 12;
            StrokeThickness = 1;
            Stroke = FOREGROUND_BRUSH;
            StrokeEndLineCap = PenLineCap.Round;
            // The pen must exist before Init, which passes it to GetRenderBounds so the bounds
            // include the stroke thickness.
            pen = new Pen(Stroke, StrokeThickness);
            pen.EndLineCap = StrokeEndLineCap;

            Init();
        }

        public TextBlock SuperText
        {
            get
            {
                if (superText == null)
                {
                    superText = new TextBlock();
                    superText.FontSize = FONT_SIZE;
                    superText.FontWeight = FONT_WEIGHT;
                    superText.Foreground = FOREGROUND_BRUSH;
                    
                    // Dividing by 1024 twice turns bytes into megabytes, and anything above 1024
                    // MB switches to gigabytes; for example, 3221225472 gives 3072 MB, then 3 GB,
                    // shown without decimals.
                    double value = (this.piePiece.PieceValue / 1024 / 1024);
                    string unit = "MB";
                    if (value > 1024)
                    {
                        value /= 1024;
                        unit = "GB";
                    }
                    superText.Text = String.Format("{0:N0} {1}", value, unit);

                    // Measuring fills DesiredSize, which the placement below needs.
                    superText.Measure(new Size(500, 100));

                    double left = basePoint.X - (isWest ? 0 : superText.DesiredSize.Width);
                    // A north tip puts the value above the horizontal segment and a south tip puts
                    // it below; SubText takes the opposite side.
                    double top = basePoint.Y - (isNorth ? superText.DesiredSize.Height : 0);

                    superText.SetValue(Canvas.LeftProperty, left);
                    superText.SetValue(Canvas.TopProperty, top);

                    // Binding to the tip's Opacity makes the label fade whenever the tip does.
                    var bind = new Binding("Opacity");
                    bind.Source = this;
                    superText.SetBinding(TextBlock.OpacityProperty, bind);
                    superText.SnapsToDevicePixels = true;
                }

                return superText;
            }
        }

        public TextBlock SubText
        {
            get
            {
                if (subText == null)
                {
                    subText = new TextBlock();
                    
                    subText.FontSize = FONT_SIZE;
                    subText.FontWeight = FONT_WEIGHT;
                    subText.Foreground = FOREGROUND_BRUSH;
                    subText.Text = piePiece.Name;
                    subText.Measure(new Size(500, 100));

                    double left = basePoint.X - (isWest ? 0 : subText.DesiredSize.Width);
                    double top = basePoint.Y - (isNorth ? 0 : subText.DesiredSize.Height);

                    subText.SetValue(Canvas.LeftProperty, left);
                    subText.SetValue(Canvas.TopProperty, top);

                    var bind = new Binding("Opacity");
                    bind.Source = this;
                    subText.SetBinding(TextBlock.OpacityProperty, bind);
                    subText.SnapsToDevicePixels = true;
                }

                return subText;
            }
        }

        private void Init()
        {
            line = new StreamGeometry();
            line.FillRule = FillRule.Nonzero;
            using (StreamGeometryContext ctx = line.Open())
            {
                DrawLine(ctx, out basePoint, out isWest);
            }
            
            Rect bounds = line.GetRenderBounds(pen);
            // Gap between the outer edge (top for north, bottom for south) and its nearest whole
            // pixel; a top of 40.3 gives 0.3 and moves the line up to 40, while 40.7 gives -0.3
            // and moves it down to 41.
            double delta = isNorth ? bounds.Top - Math.Round(bounds.Top) :  bounds.Bottom - Math.Round(bounds.Bottom);
            line.Transform = new TranslateTransform(0, -1 * delta);
            line.Freeze();

            // Keeps the text anchor on the shifted line.
            basePoint.Offset(0, -1 * delta);

            
        }

        protected override Geometry DefiningGeometry
        {
            get
            {
                return line;
            }
        }

        private void DrawLine(StreamGeometryContext context, out Point basePoint, out bool isWest)
        {
            

            // Mid-angle of the wedge, so the leader leaves from the middle of its arc.
            double innerAngle = (piePiece.RotationAngle + (piePiece.WedgeAngle/2));

            Point inner = GeometryUtils.ComputeCartesianCoordinate(innerAngle, piePiece.Radius);
            inner.Offset(piePiece.CentreX, piePiece.CentreY);

            Point outer = GeometryUtils.ComputeCartesianCoordinate(innerAngle, piePiece.Radius + Orbit);
            outer.Offset(piePiece.CentreX, piePiece.CentreY);

            isWest = outer.X < piePiece.CentreX;
            isNorth = outer.Y < piePiece.CentreY;

            // A horizontal run of 50 units pointing away from the centre.
            basePoint = new Point(outer.X + (isWest ? -1 : 1)*50, outer.Y);

            // Open, unfilled figure that goes from the inner point to the outer point, then to the
            // base point.
            context.BeginFigure(inner, false, false);
            context.LineTo(outer, true, true);
            context.LineTo(basePoint, true, true);
        }
    }
}
