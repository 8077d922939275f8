/*
 * Paints a round play/stop button for audio playback into a given rectangle and builds the vector
 * shapes it uses. DrawPlayPauseButton picks the fill, border color and glyph from the item's
 * StreamingPlaybackStatus. It then hands the glyph to DrawPlayPauseImage, which scales one of the
 * static GraphicsPath builders to the button and centers it. The Graphics smoothing mode is
 * changed for the call and restored at its end.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace LanviRo.Desktop.Controls
{
    public static class AudioPlaybackUtil
    {
        private static readonly Color enabledColor = Color.FromArgb(66, 66, 66);
        private static readonly Color disabledColor = Color.FromArgb(200, 200, 200);
        private const float borderWidth = 1.0f;

        /// <summary>
        /// When isPlaybackItem is false the status is ignored and an idle play button is drawn in
        /// the enabled color. When font is null, an error shows only the salmon border.
        /// </summary>
        public static void DrawPlayPauseButton(Graphics graphics, bool isPlaybackItem, StreamingPlaybackStatus playbackStatus, ButtonState buttonState, Rectangle imageRect, Font font)
		{
			SmoothingMode oldSmoothingMode = graphics.SmoothingMode;
			graphics.SmoothingMode = SmoothingMode.HighQuality;
			// A playback item that is starting or in error gets no gradient fill, only its border.
			if (!isPlaybackItem || (playbackStatus != StreamingPlaybackStatus.Error && playbackStatus != StreamingPlaybackStatus.Starting))
			{
				using (LinearGradientBrush bgBrush = CommonItemsPaint.CreateButtonBrush(buttonState, imageRect))
				{
					graphics.FillEllipse(bgBrush, imageRect);
				}
			}
			Color iconColor = enabledColor;
			if (isPlaybackItem && playbackStatus == StreamingPlaybackStatus.Starting)
				iconColor = disabledColor;
			else if (isPlaybackItem && playbackStatus == StreamingPlaybackStatus.Error)
				iconColor = Color.Salmon;
			using (var borderPen = new Pen(iconColor, borderWidth))
			{
				graphics.DrawEllipse(borderPen, imageRect);
			}
			// Playing shows the stop square rather than a pause glyph, and a starting item shows a
			// grey play triangle.
			if (!isPlaybackItem || playbackStatus != StreamingPlaybackStatus.Error)
			{
				bool isPlaying = isPlaybackItem && playbackStatus == StreamingPlaybackStatus.Playing;
				Color playColor = isPlaybackItem && playbackStatus == StreamingPlaybackStatus.Starting ? disabledColor : enabledColor;
				DrawPlayPauseImage(graphics, isPlaying, imageRect, playColor);
			}
			else if (font != null)
			{ // Error
				TextRenderer.DrawText(graphics, "!", font, imageRect, Color.Salmon, Color.Transparent, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
			}
			graphics.SmoothingMode = oldSmoothingMode;
        }

        private static void DrawPlayPauseImage(Graphics graphics, bool isPlaying, Rectangle imageRect, Color iconColor)
        {
            using (GraphicsPath pathIcon = isPlaying ? GetStopButtonPath() : GetPlayButtonPath())
            {
                RectangleF pathSize = pathIcon.GetBounds();
                Matrix matrix = new Matrix();
                // Doubling Left and Top counts the path's offset as a margin on both sides, so the
                // glyph fills about half the button. The play path has bounds 1,1,33,36, which
                // gives max(35, 38) = 38, so a 38-pixel button scales it by 0.5.
                float scale = imageRect.Width / (float)Math.Max(pathSize.Width + 2 * pathSize.Left, pathSize.Height + 2 * pathSize.Top) * 0.5f;
                matrix.Scale(scale, scale);
                pathIcon.Transform(matrix);
                // Bounds are read again because scaling also moved the offset.
                pathSize = pathIcon.GetBounds();
                Matrix matrix2 = new Matrix();
                // The play triangle is shifted one pixel right of the computed center, while the
                // stop square is not.
                float moveRightSlightly = isPlaying ? 0 : 1;
                float translateX = imageRect.Location.X + imageRect.Width / 2.0f - ((pathSize.Width + 2 * pathSize.Left) / 2.0f) + moveRightSlightly;
                float translateY = imageRect.Location.Y + imageRect.Height / 2.0f - ((pathSize.Height + 2 * pathSize.Top) / 2.0f);
                matrix2.Translate(translateX, translateY);
                pathIcon.Transform(matrix2);
                // The top of the vertical gradient is a lighter shade. (66,66,66) becomes
                // (91,96,96) and (200,200,200) becomes (225,230,230), both within the 255 that
                // Color.FromArgb accepts.
                Color gradTop = Color.FromArgb(iconColor.R + 25, iconColor.G + 30, iconColor.B + 30);
                using (var tabBrush = new LinearGradientBrush(pathIcon.GetBounds(), gradTop, iconColor,
                                                                      LinearGradientMode.Vertical))
                {
                    graphics.FillPath(tabBrush, pathIcon);
                }
            }
        }

        public static GraphicsPath GetPlayButtonPath()
        {
            GraphicsPath path = new GraphicsPath();
            path.AddPolygon(new Point[] {
                new Point (1, 1), 
                new Point (34, 19), 
                new Point (1, 37), 
                new Point (1, 1) });
            return path;
        }

        public static GraphicsPath GetPauseButtonPath()
        {
            GraphicsPath path = new GraphicsPath();

            path.AddPolygon(new Point[] {
                new Point (7, 0), 
                new Point (14, 0), 
                new Point (14, 37), 
                new Point (7, 37), 
                new Point (7, 0) });

            // The second bar is a copy of the first moved 13 to the right, spanning x 20 to 27,
            // and added as a separate figure.
            GraphicsPath pathCopy = (GraphicsPath)path.Clone();
            Matrix matrix = new Matrix();
            matrix.Translate(13, 0);
            pathCopy.Transform(matrix);
            path.AddPath(pathCopy, false);
            return path;
        }

        public static GraphicsPath GetStopButtonPath()
        {
            GraphicsPath path = new GraphicsPath();

            path.AddPolygon(new Point[] {
                new Point (5, 0), 
                new Point (25, 0), 
                new Point (25, 20), 
                new Point (5, 20), 
                new Point (5, 0) });

            return path;
        }
    }
}
