/*
 * Draws and hit-tests a small rounded button centered on a thumbnail, showing one of two labels.
 * The static constructor builds one shared 60x20 rounded-rectangle path plus the normal and hover
 * colors. MakeButtonPath clones that path and moves it onto a given rectangle, so the template is
 * never changed. Draw places the button from the renderer's thumbnail rectangle, and
 * IsMouseOverButton places it from a list item's rectangle, so hits line up with the drawing only
 * while those two rectangles match.
 */
#define CODE_ANALYSIS
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Drawing2D;

namespace LanviRo.Desktop.Controls {
	public class ThumbnailButton {
		private const int hoverAlpha = 190;
		
		private static readonly GraphicsPath ButtonPath;
		private static Size ButtonSize;
		
		private readonly ThumbnailRenderer thumbnail;
		
		private static readonly Color backgroundHoverFrom;
		private static readonly Color backgroundHoverTo;
		private static readonly Color backgroundFrom;
		private static readonly Color backgroundTo;
		
		private static readonly Color borderHoverColor;
		private static readonly Color borderColor;
		
		private readonly string primaryLabel;
		private readonly string secondaryLabel;
		
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static ThumbnailButton() {
			backgroundHoverFrom = Color.FromArgb(98, 98, 98);
			backgroundHoverTo = Color.FromArgb(35, 35, 35);
			// Normal colors are the hover colors at alpha 190, so the button looks faded until
			// hovered.
			backgroundFrom = Color.FromArgb(hoverAlpha, backgroundHoverFrom);
			backgroundTo = Color.FromArgb(hoverAlpha, backgroundHoverTo);
			borderHoverColor = Color.FromArgb(204, 204, 204);
			borderColor = Color.FromArgb(hoverAlpha, borderHoverColor);
			ButtonSize = new Size(60, 20);
			var buttonRect = new Rectangle(0, 0, ButtonSize.Width, ButtonSize.Height);
			ButtonPath = new GraphicsPath();
			// Four quarter arcs of 8-pixel diameter, clockwise from the top-right corner, are
			// joined by straight edges and closed into a rounded rectangle.
			ButtonPath.AddArc(buttonRect.Right - 8, buttonRect.Top, 8, 8, 270, 90);
			ButtonPath.AddArc(buttonRect.Right - 8, buttonRect.Bottom - 8, 8, 8, 0, 90);
			ButtonPath.AddArc(buttonRect.Left, buttonRect.Bottom - 8, 8, 8, 90, 90);
			ButtonPath.AddArc(buttonRect.Left, buttonRect.Top, 8, 8, 180, 90);
			ButtonPath.CloseFigure();
		}
		
		internal ThumbnailButton(ThumbnailRenderer thumbnail, string primaryLabel, string secondaryLabel) {
			this.thumbnail = thumbnail;
			this.primaryLabel = primaryLabel;
			this.secondaryLabel = secondaryLabel;
		}
		
		internal static bool IsMouseOverButton(MediaListViewItem item, Point mousePt) {
			bool isOver;
			using(GraphicsPath buttonPath = ThumbnailButton.MakeButtonPath(item.ThumbnailRectangle)) {
				// Only the bounding box is tested, so the rounded-off corners still count as hits.
				isOver = buttonPath.GetBounds().Contains(mousePt.X, mousePt.Y);
			}
			return isOver;
		}
		
		private static GraphicsPath MakeButtonPath(Rectangle r) {
			// Centers the button horizontally and puts its middle at two thirds of the height: for
			// a 120x90 rectangle at the origin, the top-left is (30, 50).
			var buttonTopLeft = new Point(r.X + r.Width / 2 - ThumbnailButton.ButtonSize.Width / 2 , r.Y + 2 * r.Height / 3 - ThumbnailButton.ButtonSize.Height / 2);
			// Cloning leaves the shared template untouched; the caller owns and disposes the
			// returned copy.
			var buttonPath = (GraphicsPath)ThumbnailButton.ButtonPath.Clone();
			var mat = new Matrix();
			mat.Translate(buttonTopLeft.X, buttonTopLeft.Y);
			buttonPath.Transform(mat);
			return buttonPath;
		}
		
		internal void Draw(Graphics g, bool cancelButtonState, bool showHover) {
			// These settings stay on g after the call returns.
			g.CompositingMode = CompositingMode.SourceOver;
			g.SmoothingMode = SmoothingMode.AntiAlias;
			using(GraphicsPath buttonPath = ThumbnailButton.MakeButtonPath(this.thumbnail.thumbnailRectangle)) {
				RectangleF boundingRect = buttonPath.GetBounds();
				 using (LinearGradientBrush buttonBrush = new LinearGradientBrush(boundingRect, showHover ? ThumbnailButton.backgroundHoverFrom : ThumbnailButton.backgroundFrom, showHover ? ThumbnailButton.backgroundHoverTo : ThumbnailButton.backgroundTo, LinearGradientMode.Vertical)) {
					g.FillPath(buttonBrush, buttonPath);
				 }
				// Hover uses the opaque border color and a 1.5-pixel width instead of the faded
				// color at 0.6.
				using(var border = new Pen(showHover ? ThumbnailButton.borderHoverColor : ThumbnailButton.borderColor, showHover ? 1.5f : 0.6f)) {
					g.DrawPath(border, buttonPath);
					// A true cancelButtonState selects the secondary label, otherwise the primary
					// one.
					var s = cancelButtonState ? secondaryLabel : primaryLabel;
					using(var buttonFont = new Font(FontFamily.GenericSansSerif, 8)) {
						// The label is centered in the button's rounded bounding box and cut with
						// an ellipsis when it does not fit.
						TextRenderer.DrawText(g, s, buttonFont, Rectangle.Round(boundingRect), Color.White, TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
					}
				}
			}
		}
	}
}
