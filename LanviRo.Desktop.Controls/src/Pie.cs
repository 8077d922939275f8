/*
 * Draws a circular progress indicator: a backdrop disc with a wedge sweeping clockwise from the
 * top in proportion to a 0–100 value. Brushes are built from the constructor's color, kept for the
 * object's lifetime and released in Dispose.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Solbenex.Components.Common;

namespace LanviRo.Desktop.Controls {
	public class Pie : DisposableBase {
		private const int shadesCount = 10;
		private const float PIEMAX = 360f;
		
		private Brush[] brushes;
		private Brush customBrush;
		
		private Color backdropColor = Color.White;
		
		public Pie(Color customColor) {
			this.CustomColor = customColor;
		}
		
		private Color CustomColor {
			set {
				this.customBrush = new SolidBrush(value);
				this.CreateBrushes();
			}
		}
		
		private void CreateBrushes() {
			brushes = new Brush[shadesCount];
			int i;
			
			// The first seven of the ten slots share one brush instance; Draw reads only
			// brushes[0].
			for (i = 0; i < brushes.Length - 3; i++) {
				brushes[i] = this.customBrush ?? new SolidBrush(Color.FromArgb(205, 227, 239));
			}
			
			int fader = 0;
			// The last three slots fade darker: fader 0, 1, 2 gives RGB (205,227,239),
			// (137,190,218) and (69,153,197).
			while (i < brushes.Length) {
				int r = 205 - fader * 68;
				int gb = 227 - fader * 37;
				int b = 239 - fader * 21;
				brushes[i] = new SolidBrush(Color.FromArgb(r, gb, b));
				i++; fader++;
			}
		}
		
		/// <summary>
		/// For example, 50 gives 180 degrees; anything above 100 is capped at 360.
		/// </summary>
		private static float GetDegrees(float percentage) {
			float degrees = 3.6F * percentage;
			return Math.Min(PIEMAX, degrees);
		}

		public void Draw(Graphics g, float progress, Rectangle r) {
			// Values below 1 draw nothing, not even the backdrop.
			if (progress < 1F) {
				return;
			}
			var oldSmoothingMode = g.SmoothingMode;
			g.SmoothingMode = SmoothingMode.HighQuality;
			
			float degrees = Pie.GetDegrees(progress);
			Brush brush = this.brushes[0];
			
			using (Brush backgroundEllipseBrush = new SolidBrush(this.backdropColor)) {
				g.FillEllipse(backgroundEllipseBrush, r);
				
				using (Pen pen = new Pen(brush)) {
					// Exactly 100 fills the whole ellipse; otherwise the wedge starts at 270
					// degrees (the top) and the full outline is drawn around it.
					if (progress != 100F) {
						g.FillPie(brush, r, 270F, degrees);
						g.DrawPie(pen, r, 270F, Pie.PIEMAX);
					} else {
						g.FillEllipse(brush, r);
						g.DrawEllipse(pen, r);
					}
				}
			}
			g.SmoothingMode = oldSmoothingMode;
		}
		
		override protected void Dispose(bool disposing) {
			if (disposing) {
				foreach (var brush in this.brushes) {
					brush.Dispose();
				}
				if (this.customBrush != null) {
					this.customBrush.Dispose();
				}
			}
		}
	}
}
