/*
 * Paints the skin of several custom controls with GDI+ at fixed pixel offsets. Each Paint or Draw
 * method takes the caller's Graphics and bounds, creates its own brushes, pens and fonts inside
 * using blocks so they are disposed before it returns, and fills bands, lines, gradients and text.
 * Most colors are hard-coded, and a few shared static colors are public so other controls can
 * match them. The button helpers instead return a GraphicsPath and a LinearGradientBrush that the
 * caller owns and must dispose; CreateButtonBrush fills a static color cache on its first call.
 * PaintVolumePanel leaves the Graphics in SmoothingMode.None, and it is the only method here that
 * changes Graphics state.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace LanviRo.Desktop.Controls
{
	public static class CommonItemsPaint
	{
		#region Private Fields

		/// <summary>
		/// Used only by PaintHeaderPane: top is the one-pixel top line, start and end bound the
		/// vertical gradient, and bottom is the line on the last row.
		/// </summary>
		private static readonly Color headerPaneTopColor = Color.FromArgb (0xff, 0xff, 0xff);
		private static readonly Color headerPaneStartColor = Color.FromArgb (0xf1, 0xf1, 0xf1);
		private static readonly Color headerPaneEndColor = Color.FromArgb (0xda, 0xda, 0xda);
		private static readonly Color headerPaneBottomColor = Color.FromArgb (0x73, 0x73, 0x73);

		/// <summary>
		/// PaintLightBlueGradientRectangle paints from start at the top to end at the bottom.
		/// </summary>
		public static readonly Color GradientStartColor = Color.FromArgb (0xcd, 0xd5, 0xe0);
		public static readonly Color GradientEndColor = Color.FromArgb (0xf7, 0xf8, 0xfa);
		
		/// <summary>
		/// Same RGB as GradientEndColor; PaintLightGrayGradientRectangle fills with it as a solid
		/// color.
		/// </summary>
		public static readonly Color WhiteBackgroundColor = Color.FromArgb (0xf7, 0xf8, 0xfa);
		public static readonly Color TextboxBorderColor = Color.FromArgb(0xAB, 0xAD, 0xB3);

		/// <summary>
		/// Cache for CreateButtonBrush: the flag stays false until its first call fills the three
		/// values below, and nothing changes them afterwards.
		/// </summary>
		private static bool isButtonBrushReady;
		private static Color buttonStartColor;
		private static Color buttonEndColor;
		private static ColorBlend buttonPushedBlend;
		
		#endregion
		
		#region Volume Panel Paint
		
		/// <summary>
		/// Paints a thin recessed track near the top of the control: one-pixel rows at y 2 to 8,
		/// then a gradient outline passed to ExtendedGraphics.DrawOuterStroke. Only the client
		/// width is read; the height never affects the drawing. Brushes whose start and end colors
		/// match act as solid fills.
		/// </summary>
		public static void PaintVolumePanel (Graphics graphics, Control volumePanel)
		{
			int imgWidth = volumePanel.ClientRectangle.Width;
			
			#region Row 1
			Color colorStart = Color.FromArgb (0x4b, 0x4b, 0x4b);
			Color colorEnd = Color.FromArgb (0x4b, 0x4b, 0x4b);
			// The brush rectangle only sets the gradient geometry; the fill rectangle below
			// decides which pixels change. With imgWidth 100 this row covers x 3 to 97.
			Rectangle rect = new Rectangle (1, 3, imgWidth - 1, 1);
			using (LinearGradientBrush linGrBrush = new LinearGradientBrush (rect, colorStart, colorEnd, 90)) {
				graphics.FillRectangle (linGrBrush, 3, 3, imgWidth - 5, 1);	
			}
			#endregion
			
			#region Row 2
			colorStart = Color.FromArgb (0x60, 0x60, 0x60);
			colorEnd = Color.FromArgb (0x60, 0x60, 0x60);
			rect = new Rectangle (1, 3, imgWidth - 1, 1);
			using (LinearGradientBrush linGrBrush = new LinearGradientBrush (rect, colorStart, colorEnd, 90)) {
				// One pixel longer than row 1: with imgWidth 100 it covers x 3 to 98.
				graphics.FillRectangle (linGrBrush, 3, 4, imgWidth - 4, 1);
			}
			#endregion
			
			#region Rows 3,4 and 5
			colorStart = Color.FromArgb (0x74, 0x74, 0x74);
			colorEnd = Color.FromArgb (0x7F, 0x7F, 0x7F);
			// Rows 5 to 7 shade from 0x74 at the top to 0x7F at the bottom; the brush rectangle
			// matches the fill vertically, so the full range is used.
			rect = new Rectangle (1, 5, imgWidth - 1, 3);
			using (LinearGradientBrush linGrBrush = new LinearGradientBrush (rect, colorStart, colorEnd, 90)) {
				graphics.FillRectangle (linGrBrush, 3, 5, imgWidth - 4, 3);
			
				#region Row 6
				colorStart = Color.FromArgb (0x60, 0x60, 0x60);
				colorEnd = Color.FromArgb (0x60, 0x60, 0x60);
				rect = new Rectangle (1, 8, imgWidth - 1, 1);
				using (LinearGradientBrush linGrBrush2 = new LinearGradientBrush (rect, colorStart, colorEnd, 90)) {
					graphics.FillRectangle (linGrBrush2, 3, 8, imgWidth - 5, 1);
				}
				#endregion
			}		
			#endregion
			
			#region Draw Outer lines
			// Drawn after the rows so the outline sits on top of them; the pen takes its color
			// from a vertical gradient that is darker at the top.
			Rectangle outerLinesRect = new Rectangle (0, 1, imgWidth, 9);
			using (LinearGradientBrush linGrDarkBrush = new LinearGradientBrush (outerLinesRect,
			                                                                     Color.FromArgb (0x2f, 0x2f, 0x2f), 
			                                                                     Color.FromArgb (0xB4, 0xB4, 0xB4), 90)) {
				using (Pen darkPen = new Pen (linGrDarkBrush)) {
					ExtendedGraphics.DrawOuterStroke (graphics, outerLinesRect, darkPen, 4);
				}
			}			
			#endregion
			
			#region Row 2 Sharp
			// The y 2 row is drawn without anti-aliasing so it stays crisp after the outline. The
			// mode is not restored, so later drawing on this Graphics also runs unsmoothed.
			graphics.SmoothingMode = SmoothingMode.None;
			colorStart = Color.FromArgb (0x8C, 0x8C, 0x8C);
			colorEnd = Color.FromArgb (0x8C, 0x8C, 0x8C);
			rect = new Rectangle (2, 2, imgWidth - 5, 1);
			using (LinearGradientBrush linGrBrush = new LinearGradientBrush (rect, colorStart, colorEnd, 90)) {
				graphics.FillRectangle (linGrBrush, 3, 2, imgWidth - 5, 1);
			}
			#endregion
		}
		
		#endregion
		
		#region HeaderPane Paint
		
		/// <summary>
		/// Paints a three-part header: a light line at y 0, a vertical gradient over imgHeight - 2
		/// rows starting at y 1, and a dark line on the last row. With a client height of 30, these
		/// cover row 0, rows 1 to 28 and row 29.
		/// </summary>
		public static void PaintHeaderPane (Graphics graphics, Control headerPane, bool showFolderIcon)
		{
			Rectangle userControlBounds = headerPane.ClientRectangle;
			int imgWidth = userControlBounds.Width;
			int imgHeight = headerPane.ClientRectangle.Height;
			
			#region White Line
			using (SolidBrush whiteSolidBrush = new SolidBrush (headerPaneTopColor)) {
				using (Pen whitePen = new Pen (whiteSolidBrush)) {
					graphics.DrawLine (whitePen, 0, 0, imgWidth, 0);
				}			
			}
			#endregion

			#region Gradient Line
			// The brush rectangle starts at y 0 while the fill starts at y 1. A client height of 2
			// gives a zero-height rectangle, which the LinearGradientBrush constructor rejects.
			Rectangle gradientRect = new Rectangle (0, 0, imgWidth, imgHeight - 2);
			using (LinearGradientBrush linGrBrush = new LinearGradientBrush (gradientRect, headerPaneStartColor, headerPaneEndColor, 90)) {
				graphics.FillRectangle (linGrBrush, 0, 1, imgWidth, imgHeight - 2);
			}
			#endregion
			
			#region Gray Line
			using (SolidBrush graySolidBrush = new SolidBrush (headerPaneBottomColor)) {
				using (Pen grayPen = new Pen (graySolidBrush)) {
					graphics.DrawLine (grayPen, 0, imgHeight-1, imgWidth, imgHeight-1);
				}				
			}
			#endregion
		}
		
		#endregion
		
		#region FooterPane Paint
		
		/// <summary>
		/// With paintLightBlue, paints a blue gradient band 30 pixels tall across the top of the
		/// client area, whatever the control's height. Otherwise it draws a gray line on the top
		/// row and a light gray fill over every row below it.
		/// </summary>
		public static void PaintFooterPane (Graphics graphics, Control footerPane, bool paintLightBlue)
		{
			if (paintLightBlue) {
				Size panelSize = new Size (footerPane.ClientRectangle.Size.Width, 30);
				Rectangle footerPaneRect = footerPane.ClientRectangle;
				Rectangle gradientRect = new Rectangle (footerPaneRect.Location, panelSize);
				using (LinearGradientBrush gradientBrush = 
				       new LinearGradientBrush (gradientRect, Color.FromArgb (100, 138, 176), Color.FromArgb (105, 141, 181), 90)) {
					graphics.FillRectangle (gradientBrush, gradientRect);
				}
			}
			else {
				
				#region Gray Line
				using (SolidBrush graySolidBrush = new SolidBrush (Color.FromArgb (0x89, 0x89, 0x89))) {
					using (Pen grayPen = new Pen (graySolidBrush)) {
						graphics.DrawLine (grayPen,
						                   footerPane.ClientRectangle.X,
						                   footerPane.ClientRectangle.Y,
						                   footerPane.ClientRectangle.X + footerPane.ClientRectangle.Width,
						                   footerPane.ClientRectangle.Y);
					}				
				}
				#endregion
				
				#region White Area
				using (SolidBrush whiteSolidBrush = new SolidBrush (Color.FromArgb (0xED, 0xED, 0xED))) {
					Rectangle whiteAreaRect = footerPane.ClientRectangle;
					// Starting one row down leaves the gray line visible; for a client height of
					// 40, the fill covers rows 1 to 39.
					whiteAreaRect.Y += 1;
					whiteAreaRect.Height -= 1;
					graphics.FillRectangle (whiteSolidBrush, whiteAreaRect);
				}				
				#endregion				
				
			}
		}
		
		#endregion
		
		#region Friend Pane Paint
		
		/// <summary>
		/// Builds the friend row in this order: a background blend over the whole client area, the
		/// two-line divider at x 200 and 201, a bottom separator, the name, the description, and
		/// last the scaled picture at the top-left corner. The picture therefore lies above
		/// everything else in its square. The divider lines end at y 55 whatever the pane height.
		/// </summary>
		public static void PaintFriendPane (Graphics graphics, Control friendPane, string feedDescription, string friendDisplayName, Image friendImage)
		{
			Point leftLineTopLocation = new Point (200, 0);
			Point leftLineBottomLocation = new Point (200, 55);
			Point rightLineTopLocation = new Point (201, 0);
			Point rightLineBottomLocation = new Point (201, 55);
	
			#region Background
			//Colors
			ColorBlend blend = new ColorBlend (4);
			// Four stops of nearly equal gray. The brush is created white-to-white, and
			// InterpolationColors replaces both colors with this blend.
			blend.Colors = new Color[]{Color.FromArgb (170, 177, 182), 
									Color.FromArgb (173, 180, 184), 
									Color.FromArgb (178, 183, 188), 
									Color.FromArgb (180, 185, 189)};
			// Positions must start at 0.0, end at 1.0 and have as many entries as Colors, or
			// assigning the blend to the brush throws.
			blend.Positions = new float[]{0.0f, 0.3f, 0.5f, 1.0f};

			//Render background
			using (LinearGradientBrush brush = new LinearGradientBrush (friendPane.ClientRectangle, Color.White, Color.White, LinearGradientMode.Vertical)) {
				brush.InterpolationColors = blend;
				graphics.FillRectangle (brush, friendPane.ClientRectangle);
			}

			#endregion
			
			DrawVerticalSeperator (graphics, leftLineTopLocation, leftLineBottomLocation, rightLineTopLocation, rightLineBottomLocation);
			DrawHorizontalSeparator (graphics, friendPane);
			
			DrawDisplayName (graphics, friendDisplayName);
			DrawDescription (graphics, 224, feedDescription, friendPane.ClientRectangle.Size);
			DrawFriendImage (graphics, friendPane, friendImage);
		}
		
		/// <summary>
		/// Fills the client area's last row with flat gray; a brush whose two end colors are equal
		/// acts as a solid brush.
		/// </summary>
		private static void DrawHorizontalSeparator (Graphics graphics, Control friendPane)
		{
			Color separatorColor = Color.FromArgb(0x84, 0x84, 0x84);
			using (LinearGradientBrush lineBrush = new LinearGradientBrush (friendPane.ClientRectangle, separatorColor, separatorColor, 90)) {
				graphics.FillRectangle (lineBrush, 0, friendPane.ClientRectangle.Height - 1, friendPane.ClientRectangle.Width, 1);
			}
		}
		
		/// <summary>
		/// Scales the picture to a square one pixel shorter than the control's full Height; for
		/// example, 56 gives 55 by 55, leaving the bottom row free. The scaled copy is a new Bitmap
		/// that is disposed right after drawing, and friendImage stays with the caller.
		/// </summary>
		private static void DrawFriendImage (Graphics graphics, Control friendPane, Image friendImage)
		{
			//Properties of Friend Image
			int targetHeight = friendPane.Height - 1;
			Size pictureSize = new System.Drawing.Size (targetHeight, targetHeight);
			Point pointAtTopLeft = new Point (0, 0);
			
			using (Bitmap friendBitmap = new Bitmap (friendImage, pictureSize)) {
				graphics.DrawImage (friendBitmap, pointAtTopLeft);
			}
		}
		
		/// <summary>
		/// Draws two adjacent one-pixel lines, dark on the left and light on the right; each pen is
		/// disposed by its using block right after its line is drawn.
		/// </summary>
		private static void DrawVerticalSeperator (Graphics graphics,
		                                    Point leftLineTopLocation,
		                                    Point leftLineBottomLocation,
		                                    Point rightLineTopLocation,
		                                    Point rightLineBottomLocation)
		{
			Pen darkVerticalLinePen = new Pen (Color.FromArgb (0x97, 0x9D, 0x9F));
			using (darkVerticalLinePen) {
				graphics.DrawLine (darkVerticalLinePen, leftLineTopLocation, leftLineBottomLocation);
			}
			Pen brightVerticalLinePen = new Pen (Color.FromArgb (0xC6, 0xCB, 0xCE));
			using (brightVerticalLinePen) {
				graphics.DrawLine (brightVerticalLinePen, rightLineTopLocation, rightLineBottomLocation);
			}
		}
		
		private static void DrawDescription (Graphics graphics, int xPos, string description, Size paneSize)
		{
			// Width and height come from the pane size. With a pane 500 wide, the text box spans
			// x 224 to 497; if the pane is narrower than xPos + 3, the width is negative.
			Rectangle descriptionRect = new Rectangle (xPos, 1, paneSize.Width - xPos - 3, paneSize.Height - 2);
			using (Font descriptionFont = new Font (FontFamily.GenericSansSerif, 10f)) {
				TextRenderer.DrawText (graphics, description, descriptionFont, descriptionRect, Color.White, TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
			}	
		}
		
		/// <summary>
		/// The name box is fixed at x 45 to 202 and y 10 to 40, whatever the pane size; text that
		/// does not fit ends in an ellipsis.
		/// </summary>
		private static void DrawDisplayName (Graphics graphics, string displayName)
		{
			//Display Name Text
			using (Font displayNameFont = new Font (FontFamily.GenericSansSerif, 11f)) {
				Rectangle displayNameRect = new Rectangle (45, 10, 157, 30);
				TextRenderer.DrawText (graphics, displayName, displayNameFont, displayNameRect, Color.White, TextFormatFlags.EndEllipsis);
			}
		}		
		
		#endregion
		
		/// <summary>
		/// Draws the elapsed part of a position bar as one-pixel vertical lines on every second
		/// column from x 0, spanning y 2 to height - 1. The run length is value's share of width
		/// minus 4, shortened by one more pixel past half of maxValue and by another past two
		/// thirds.
		/// </summary>
		[SuppressMessage ("Microsoft.Usage", "CA2233:OperationsShouldNotOverflow", Justification="TODO: We will take this later")]
		public static void PaintMediaPositionTrackbar (Graphics graphics, int value, int maxValue, int width, int height, Color penColor)
		{
			// For example, value 80, maxValue 100 and width 200 give 160 - 4 = 156, then 155 and
			// 154 after both checks, so lines are drawn at x 0, 2, ..., 152. Convert.ToInt32
			// rounds halves to even; a maxValue of 0 makes the ratio infinite or NaN, which it
			// rejects with OverflowException.
			int gradientWidth = Convert.ToInt32 ((double)value / maxValue * width) - 4;
			// These thresholds use integer division: with maxValue 7 they are 3 and 4, so a value
			// of 4 triggers only the first decrement.
			if (value > maxValue / 2) {
				gradientWidth--;	
			}
			if (value > 2 * maxValue / 3) {
				gradientWidth--;	
			}
		    using (Pen dashPen = new Pen (penColor)) {
				// A run length of zero or less draws nothing.
				for (int x = 0; x < gradientWidth; x += 2) {
					graphics.DrawLine (dashPen, x, 2, x, height - 1);
				}
			}
		}
		
		/// <summary>
		/// Fills the rectangle with a five-stop gray gradient from top to bottom, then draws a
		/// lighter one-pixel line. That line is placed at Height - 1 and spans 0 to Width, ignoring
		/// the rectangle's X and Y.
		/// </summary>
		public static void PaintContainerBackground (Graphics graphics, Rectangle clientRectangle)
		{
			ColorBlend container1Blend = new ColorBlend (5);
			container1Blend.Colors = new Color[]{Color.FromArgb (0x56, 0x56, 0x56), 
			                                      Color.FromArgb (0x5a, 0x5a, 0x5a), 
			                                      Color.FromArgb (0x60, 0x60, 0x60), 
			                                      Color.FromArgb (0x64, 0x64, 0x64), 
			                                      Color.FromArgb (0x6a, 0x6a, 0x6a)};
			container1Blend.Positions = new float[]{0.0f, 0.1f, 0.3f, 0.7f, 1.0f};

			using (LinearGradientBrush brush = new LinearGradientBrush (clientRectangle, Color.White, Color.White, 90)) {
				brush.InterpolationColors = container1Blend;
				graphics.FillRectangle (brush, clientRectangle);
			}
			
			using (Pen dPen = new Pen (Color.FromArgb (0x8c, 0x8d, 0x8f))) {
				graphics.DrawLine (dPen, 0, clientRectangle.Height - 1, clientRectangle.Width, clientRectangle.Height - 1);
			}
		}
		
		/// <summary>
		/// Vertical gradient from GradientStartColor at y to GradientEndColor at y + height.
		/// </summary>
		public static void PaintLightBlueGradientRectangle (Graphics g, int x, int y, int width, int height)
		{
			Rectangle bounds = new Rectangle (x, y, width, height);
            using (LinearGradientBrush brush = new LinearGradientBrush (bounds,
                                                                GradientStartColor, 
                                                                GradientEndColor, 
                                                                90)) {
                g.FillRectangle (brush, bounds);
            }
		}
		
		public static void PaintLightGrayGradientRectangle (Graphics g, int x, int y, int width, int height)
		{
			using (SolidBrush brush = new SolidBrush (CommonItemsPaint.WhiteBackgroundColor)) {
                g.FillRectangle (brush, new Rectangle (x, y, width, height));
            }
		}
		
		/// <summary>
		/// Fills white, then draws the outline. DrawRectangle with a one-pixel pen covers x to x +
		/// width and y to y + height, one pixel beyond the fill on the right and bottom.
		/// </summary>
		public static void PaintTextboxBorder (Graphics g, int x, int y, int width, int height)
		{
			using (SolidBrush whiteBrush = new SolidBrush (Color.White)) {
				g.FillRectangle (whiteBrush, x, y, width, height);
			}
			                               
            using (Pen borderPen = new Pen (CommonItemsPaint.TextboxBorderColor)) {
                g.DrawRectangle (borderPen, new Rectangle (x, y, width, height));
            }
		}
		
		#region Button Paint
		
		/// <summary>
		/// Builds a closed outline rounded only on the right. The rectangle is first inset by
		/// penWidth on every side; two arcs of radius borderRadius then form the top-right and
		/// bottom-right corners, and a straight line forms the left edge. The figure joins the
		/// segments itself: the gap before AddLine becomes the bottom edge, and CloseFigure draws
		/// the top edge. The caller owns the returned path and must dispose it.
		/// </summary>
		public static GraphicsPath CreateSpecialButtonPath (Rectangle drawRect, float borderRadius, float penWidth)
		{
			float left = drawRect.Left + penWidth;
			float top = drawRect.Top + penWidth;
			// For example, drawRect 0,0,100,30 with penWidth 1 gives left 1, top 1, width 98 and
			// height 28; a radius of 5 puts the top-right arc in the box x 89 to 99, y 1 to 11.
			float width = drawRect.Width - 2 * penWidth;
			float height = drawRect.Height - 2 * penWidth;

			GraphicsPath gPath = new GraphicsPath ();
            // Top right corner
            gPath.AddArc (left + width - borderRadius * 2, top, borderRadius * 2, borderRadius * 2, 270, 90);
            // Bottom right corner
            gPath.AddArc (left + width - borderRadius * 2, top + height - borderRadius * 2, borderRadius * 2, borderRadius * 2, 0, 90);
            gPath.AddLine (left, top + height, left, top);
            gPath.CloseFigure ();

            return gPath;
		}
		
		/// <summary>
		/// Returns a new vertical brush sized to rect, which the caller must dispose. Normal blends
		/// light to mid gray, Pushed uses the darker four-stop blend, and Inactive runs from
		/// SystemColors.Control to the normal end color. ButtonState is a flags enum, so Checked,
		/// Flat, All and any combined value reach the default case and throw.
		/// </summary>
		public static LinearGradientBrush CreateButtonBrush (ButtonState buttonState, RectangleF rect)
		{
			// The first call fills the static cache; later calls reuse the same colors and blend.
			if (!isButtonBrushReady) {
				buttonStartColor = Color.FromArgb (0xF6, 0xF6, 0xF6);
		    	buttonEndColor = Color.FromArgb (0xC8, 0xC8, 0xC8);
				
				buttonPushedBlend = new ColorBlend (4);
                buttonPushedBlend.Colors = new Color[]{Color.FromArgb (0x53, 0x53, 0x53), 
                                                        Color.FromArgb (0x95, 0x95, 0x95), 
                                                        Color.FromArgb (0xbc, 0xbc, 0xbc), 
                                                        Color.FromArgb (0x9e, 0x9e, 0x9e)};
                buttonPushedBlend.Positions = new float[]{0.0f, 0.3f, 0.9f, 1.0f};
				
				isButtonBrushReady = true;
			}
			
			// The white end colors are overwritten by every case below before the brush is
			// returned.
			LinearGradientBrush buttonBrush = new LinearGradientBrush (rect, Color.White, Color.White, LinearGradientMode.Vertical);
            switch (buttonState) {
                case ButtonState.Normal :
                    buttonBrush.LinearColors = new[]{buttonStartColor, buttonEndColor};
                    break;
                case ButtonState.Pushed :
                    buttonBrush.InterpolationColors = buttonPushedBlend;
                    break;
                case ButtonState.Inactive :
                    buttonBrush.LinearColors = new Color[]{SystemColors.Control, CommonItemsPaint.buttonEndColor};
                    break;
                default :
                    throw new ArgumentOutOfRangeException ("buttonState");
            }
			return buttonBrush;
		}
		
		/// <summary>
		/// When shadowColor is set, draws the text twice: first in the shadow color one pixel
		/// lower, then in buttonFontColor at textBounds, so the main text lands on top. Passing
		/// Color.Empty as shadowColor skips the shadow, and the transparent back color leaves the
		/// existing background visible.
		/// </summary>
		public static void DrawButtonText (IDeviceContext g, Rectangle textBounds, Font buttonFont, Color buttonFontColor, Color shadowColor, string buttonText, TextFormatFlags textFormat)
		{
            if (!shadowColor.IsEmpty) {
                    Rectangle shadowRect = new Rectangle (textBounds.X, textBounds.Y + 1, textBounds.Width, textBounds.Height);
                    TextRenderer.DrawText (g, buttonText, buttonFont, shadowRect, shadowColor, Color.Transparent, textFormat);
            }
            
            TextRenderer.DrawText (g, buttonText, buttonFont, textBounds, buttonFontColor, Color.Transparent, textFormat);
		}
		
		/// <summary>
		/// Uses single-line text centered both horizontally and vertically.
		/// </summary>
		public static void DrawButtonText (IDeviceContext g, Rectangle textBounds, Font buttonFont, Color buttonFontColor, Color shadowColor, string buttonText)
		{
			TextFormatFlags textFormat = TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter;
			DrawButtonText (g, textBounds, buttonFont, buttonFontColor, shadowColor, buttonText, textFormat);
		}
		
		#endregion
		
		#region Menu Paint
		
		/// <summary>
		/// Fills bounds from menuStartColor at the top to menuEndColor at the bottom. Those fields
		/// are declared further down, but all static initializers run before any static method, so
		/// both are set by the time this runs.
		/// </summary>
		public static void DrawMenuBarBackground (Graphics g, Rectangle bounds)
		{
			using (LinearGradientBrush brush = new LinearGradientBrush (bounds, menuStartColor, menuEndColor, LinearGradientMode.Vertical)) {
                g.FillRectangle (brush, bounds);
            }
		}
		#endregion
		
		#region Paint Misc.
		
		private static Color menuStartColor = Color.FromArgb (0xE2, 0xE2, 0xE2);
		private static Color menuEndColor = Color.FromArgb (0xC7, 0xC7, 0xC7);
		
		/// <summary>
		/// Draws an embossed horizontal line: a band of lineColor that is lineThickness tall, then
		/// one row of half-transparent white directly beneath it. With p at (10, 20) and a
		/// thickness of 2, rows 20 and 21 get lineColor and row 22 gets the highlight.
		/// </summary>
		public static void DrawEmbossedHL (Graphics g, Point p, int w, Color lineColor, int lineThickness)
		{
			using (Brush darkBrush = new SolidBrush (lineColor)) {
				g.FillRectangle (darkBrush, p.X, p.Y, w, lineThickness);
			}
			using (Brush whiteBrush = new SolidBrush (Color.FromArgb (127, Color.White))) {
				g.FillRectangle (whiteBrush, p.X, p.Y + lineThickness, w, 1);
			}
		}
		
		#endregion
		
	}
}
