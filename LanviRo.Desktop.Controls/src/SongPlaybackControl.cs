/*
 * Draws a play/pause overlay on top of the fading image panel when ShowPlaybackStatus is set. A
 * half-transparent grey wash covers the whole client area first. AudioPlaybackUtil then draws the
 * button into a rectangle inset from the edges.
 */
using System.Drawing;
using System.Windows.Forms;

namespace LanviRo.Desktop.Controls {
	public class SongPlaybackControl : FadeImagePanel {
		bool showPlaybackStatus;
		public bool ShowPlaybackStatus {
			get { return showPlaybackStatus; }
			set { 
				if (showPlaybackStatus != value) {
					showPlaybackStatus = value;
					// Repaints only on a real change, so assigning the current value causes no
					// redraw.
					Invalidate ();
				}
			}
		}
		
		ButtonState ButtonStatus { get; set; }
		public StreamingPlaybackStatus PlaybackStatus { get; set; }
		
		public SongPlaybackControl ()
		{
			ButtonStatus = ButtonState.Normal;
		}

		protected override void OnPaint (PaintEventArgs e)
		{
			base.OnPaint (e);
			
			if (ShowPlaybackStatus) {
				using (var sb = new SolidBrush (Color.FromArgb (0x80, 150, 150, 150))) {
					e.Graphics.FillRectangle(sb, ClientRectangle);
				}

				var rect = ClientRectangle;
				// Both axes shrink by a fifth of the width, not the height: a 100x80 control gives
				// a 60x40 button area at (20,20).
				rect.Inflate (-ClientRectangle.Width / 5, -ClientRectangle.Width / 5);

				StreamingPlaybackStatus playState = PlaybackStatus;
				// The button shows only two looks, so Starting draws as Playing and Paused draws
				// as Stopped.
				if (playState == StreamingPlaybackStatus.Starting) {
					playState = StreamingPlaybackStatus.Playing;
				}
				if (playState == StreamingPlaybackStatus.Paused) {
					playState = StreamingPlaybackStatus.Stopped;
				}
				AudioPlaybackUtil.DrawPlayPauseButton(e.Graphics, true, playState, ButtonStatus, rect, Font);
			}
		}
	}
}
