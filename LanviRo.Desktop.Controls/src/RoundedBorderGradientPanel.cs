/*
 * Fills the rounded path that RoundedBorderPanel hands to PaintFill with a top-to-bottom gradient
 * between two designer-editable colors, LightBlue to SteelBlue unless changed. The gradient spans
 * the path's bounding box, so its ends line up with the path's top and bottom edges.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace LanviRo.Desktop.Controls
{
	public class RoundedBorderGradientPanel : RoundedBorderPanel
	{
		[Description("Gradient start color of fill")]
		[Browsable(true)]
		[RefreshProperties(RefreshProperties.Repaint)]
		[Category("Appearance")]
		public Color GradientStartColor {
			get;
			set;
		}

		[Browsable (true)]
		[Description ("Gradient stop color of fill")]
		[RefreshProperties (RefreshProperties.Repaint)]
		[Category ("Appearance")]
		public Color GradientStopColor {
			get;
			set;
		}
		
		public RoundedBorderGradientPanel ()
		{
			GradientStartColor = Color.LightBlue;
			GradientStopColor = Color.SteelBlue;
		}

		/// <summary>
		/// The brush is rebuilt on every paint, so a changed color shows on the next repaint.
		/// </summary>
		protected override void PaintFill (Graphics g, GraphicsPath path)
		{
			using (LinearGradientBrush brush = new LinearGradientBrush(path.GetBounds(), 
		                                                           GradientStartColor, 
		                                                           GradientStopColor, 
		                                                           LinearGradientMode.Vertical)) {
				g.FillPath (brush, path);
			}
		}	
	}
}
