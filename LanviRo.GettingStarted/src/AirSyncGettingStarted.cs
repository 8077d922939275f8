/*
 * Paints a fixed-width getting-started page and turns clicks on its help link into actions for the
 * host. The constructor measures every text block once, and OnPaint stacks the blocks top to
 * bottom: logo, title, price paragraph, bullet steps, USB icon, second title and paragraph, then a
 * bordered help line with a link. UpdateText changes the price, scanning or manual-connect state,
 * re-measures the help line and repaints. OnPaint stores helpLinkRect, which the mouse handlers
 * hit-test, so the link only responds after the first paint.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

using LanviRo.Desktop.Controls;

using LanviRo.GettingStarted.Properties;

namespace LanviRo.GettingStarted
{
	[GettingStartedPlugIn("D80CC691-5E6F-40c9-8969-62631D44738D")]
	public partial class AirSyncGettingStarted : GettingStartedControl
	{
		/// <summary>
		/// Width of the painted content block; OnPaint centers it with Width / 2 - 350, which is
		/// half of this value.
		/// </summary>
		private const int RENDER_WIDTH = 700;

		/// <summary>
		/// Keys recognised by UpdateText; any other key is ignored and causes no repaint.
		/// </summary>
		private const string priceKey = "PRICEKEY";
		private const string manualConnectKey = "MANUALCONNECTKEY";
		private const string scanningKey = "SCANNINGKEY";

		private Bitmap phoneBitmap;
		private Bitmap radialBG;
		private Bitmap usb;
		private Bitmap logo;

		private Color dropColor = Color.White;
		private Color linkColor = Color.FromArgb(48, 184, 228);
		private Color fadedColor = Color.Gray;

		private TextureBrush texture;
		private Font h1Font;
		private Font h2Font;
		private Font stepFont;

		private Size h1Size;
		private Size par1Size;
		private Size h2Size;
		private Size par2Size;
		private Size helpSize;
		private Size helpLinkSize;
		private Size stepSize;

		private int hlWidth;
		private int hlPadding;

		private Rectangle stepRect;
		private Rectangle helpLinkRect;

		private TextFormatFlags singleLine = TextFormatFlags.SingleLine | TextFormatFlags.NoPadding;
		private TextFormatFlags multiLine = TextFormatFlags.WordBreak | TextFormatFlags.NoPadding;
		private TextFormatFlags helpFormat = TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding;

		private Size proposedSize;

		private string[] steps;
		/// <summary>
		/// Starts with the no-price suffix until UpdateText receives the price key, which replaces
		/// the suffix with a formatted price.
		/// </summary>
		private string paragraph1 = Resources.Paragraph1 + Resources.NoPrice;

		private int leftIndent;
		private int padding;

		private string manualConnect;
		private string scanning;

		public AirSyncGettingStarted()
		{
			InitializeComponent();

			DoubleBuffered = true;
			SetStyle(ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
			UpdateStyles();

			Dock = DockStyle.Fill;

			h1Font = new Font(Font.FontFamily, 24, FontStyle.Regular);
			h2Font = new Font(Font.FontFamily, 16, FontStyle.Regular);
			stepFont = new Font(Font.FontFamily, 12, FontStyle.Bold);

			phoneBitmap = Resources.illo_small;
			radialBG = Resources.gs_gradient;
			usb = Resources.usbplug;
			logo = Resources.logoairsync;

			texture = new TextureBrush(Resources.gs_texture);
			texture.WrapMode = WrapMode.Tile;

			// The text column starts 20 pixels right of the logo, and the logo column stays free
			// for the USB icon.
			leftIndent = logo.Width + 20;

			// Text is measured against the width left after the logo column, so WordBreak wraps
			// paragraphs to that width.
			proposedSize = new Size(RENDER_WIDTH - leftIndent, logo.Height);

			Size s = TextRenderer.MeasureText(Resources.GettingStartedTitle1, h1Font, proposedSize, singleLine);
			h1Size = new Size(proposedSize.Width, s.Height);

			s = TextRenderer.MeasureText(paragraph1, Font, proposedSize, multiLine);
			// The measured height is scaled and truncated, e.g. 40 becomes 52, which leaves extra
			// space before the steps.
			par1Size = new Size(proposedSize.Width, (int)(s.Height * 1.3));

			s = TextRenderer.MeasureText(Resources.GettingStartedTitle2, h2Font, proposedSize, singleLine);
			h2Size = new Size(proposedSize.Width, s.Height);

			s = TextRenderer.MeasureText(Resources.Paragraph2, Font, proposedSize, multiLine);
			par2Size = new Size(proposedSize.Width, s.Height);

			// All three steps are single lines in the same font, so the height of Step1 is used
			// for every step row.
			s = TextRenderer.MeasureText(Resources.Step1, stepFont, proposedSize, singleLine);
			stepSize = new Size(proposedSize.Width, s.Height);

			helpSize = TextRenderer.MeasureText(Resources.GetHelp + Resources.GetHelpLink, Font, proposedSize, singleLine);
			helpLinkSize = TextRenderer.MeasureText(Resources.GetHelpLink, Font, proposedSize, singleLine);

			// Vertical spacing is one help-text line high; hlPadding is 1.5 lines, e.g. 16 gives
			// 24.
			padding = helpSize.Height;
			hlPadding = (int)(padding * 1.5);

			// The border width comes from the initial help text only; UpdateText later changes
			// helpSize but not this width.
			hlWidth = helpSize.Width + hlPadding;

			steps = new string[]
			{
				"•  " + Resources.Step1,
				"•  " + Resources.Step2,
				"•  " + Resources.Step3
			};
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

			Rectangle clientRectangle = new Rectangle(new Point(0, 0), Size);

			// Centers a block as tall as the phone image plus two title lines, clamped to at least
			// padding. Example: height 600, image 300, title 40 gives 300 - 190 = 110.
			int top = Math.Max(clientRectangle.Height / 2 - (phoneBitmap.Height + h1Size.Height * 2) / 2, padding);
			// Centers the 700-pixel block horizontally, but never closer than padding to the left
			// edge.
			int left = Math.Max(clientRectangle.Width / 2 - 350, padding);

			g.FillRectangle(texture, clientRectangle);

			// The gradient is drawn at its natural size, centered horizontally along the top edge.
			Rectangle radialRect = new Rectangle(clientRectangle.Width / 2 - radialBG.Width / 2, 0, radialBG.Width, radialBG.Height);

			g.DrawImage(radialBG, radialRect);

			int y = top;

			// Centers the logo vertically on the first title line.
			int logoTop = top + h1Size.Height / 2 - logo.Height / 2;

			// logo
			Rectangle logoRect = new Rectangle(new Point(left, logoTop), logo.Size);

			g.DrawImageUnscaled(logo, logoRect);


			int x = left + leftIndent;

			// title 1
			Rectangle tr1 = new Rectangle(x, y, h1Size.Width, h1Size.Height);

			DrawText(g, tr1, h1Font, ForeColor, dropColor, Resources.GettingStartedTitle1, singleLine | TextFormatFlags.VerticalCenter);

			y += tr1.Height + padding / 2;

			// para 1
			Rectangle pr1 = new Rectangle(x, y, par1Size.Width, par1Size.Height);

			DrawText(g, pr1, Font, ForeColor, dropColor, paragraph1, multiLine);

			y += pr1.Height + padding;

			// steps

			for (int i = 0; i < steps.Length; i++)
			{
				// stepRect is kept in a field because the line after the loop uses its height.
				stepRect = new Rectangle(x, y, stepSize.Width, stepSize.Height);
				DrawText(g, stepRect, stepFont, ForeColor, dropColor, steps[i], singleLine);
				y += stepRect.Height + padding;
			}

			// Adds one more empty step row plus padding before the lower section.
			y += stepRect.Height + padding;

			// usb icon
			Rectangle usbRect = new Rectangle(left + logo.Width / 2 - usb.Width / 2, y, usb.Width, usb.Height);
			// Centers the USB icon under the logo column, level with the second title.
			g.DrawImageUnscaled(usb, usbRect);

			// middle

			Rectangle t2Rect = new Rectangle(x, y, h2Size.Width, h2Size.Height);
			DrawText(g, t2Rect, h2Font, ForeColor, dropColor, Resources.GettingStartedTitle2, singleLine);

			y += t2Rect.Height + padding / 2;

			// Narrows paragraph 2 by the icon width plus padding.
			Rectangle p2Rect = new Rectangle(x, y, par2Size.Width - (usbRect.Width + padding), par2Size.Height);
			DrawText(g, p2Rect, Font, ForeColor, dropColor, Resources.Paragraph2, multiLine);


			// y still points at the top of paragraph 2, not its bottom. The border goes to the
			// lower of two positions: one fixed from top, or hlPadding below that point.
			int hlTop = Math.Max(top + phoneBitmap.Height + h1Size.Height * 3 - hlPadding, y + hlPadding);
			int hlLeft = left + (RENDER_WIDTH - hlWidth) / 2;

			Rectangle hlRect;
			// The border bitmap is loaded on every paint, so it is disposed as soon as it has been
			// drawn.
			using (Bitmap hlBitmap = Resources.gs_border_small)
			{
				hlRect = new Rectangle(hlLeft, hlTop, hlWidth, hlBitmap.Height);
				g.DrawImage(hlBitmap, hlRect);
			}

			// The help line is centered on the whole control width, not on the 700-pixel block.
			hlLeft = Width / 2 - helpSize.Width / 2;
			hlTop = hlTop + hlRect.Height + padding / 2;

			Rectangle helpRect = new Rectangle(new Point(hlLeft, hlTop), helpSize);
			// The link is the right-hand part of the help line, which matches the right-aligned
			// drawing below; this rectangle is the click target.
			helpLinkRect = new Rectangle(new Point(hlLeft + helpSize.Width - helpLinkSize.Width, hlTop), helpLinkSize);

			// The progress wheel is a square one help line high, placed just right of the help
			// text.
			progressWheel.Size = new Size(helpRect.Height, helpRect.Height);
			progressWheel.Location = new Point(hlLeft + helpSize.Width, hlTop);

			string helpText = string.Empty;
			// Manual-connect text takes precedence over scanning; with neither set, the default
			// help text is shown.
			if (scanning != null && manualConnect == null)
			{
				helpText = Resources.Scanning;
			}
			else if (manualConnect != null)
			{
				helpText = Resources.ManualConnectInfo;
			}
			else
			{
				helpText = Resources.GetHelp;
			}

			string helpLinkText = manualConnect == null ? Resources.GetHelpLink : Resources.ManualConnectLink;

			DrawText(g, helpRect, Font, fadedColor, dropColor, helpText, helpFormat);

			// While scanning without manual connect, only the scanning text is drawn and no link
			// is shown.
			if (scanning == null || manualConnect != null)
			{
				DrawText(g, helpRect, Font, linkColor, dropColor, helpLinkText, helpFormat | TextFormatFlags.Right);
			}

			base.OnPaint(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (helpLinkRect.Contains(e.Location))
			{
				Cursor = Cursors.Hand;
			}
			else
			{
				Cursor = Cursors.Default;
			}

			base.OnMouseMove(e);
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			if (helpLinkRect.Contains(e.Location))
			{
				// The link opens the support page by default, or requests a manual connect once
				// that text has been received.
				if (manualConnect == null)
				{
					Action(this, new GettingStartedEventArgs(GettingStartedAction.OpenSupportPage));
				}
				else
				{
					Action(this, new GettingStartedEventArgs(GettingStartedAction.ManualConnect));
				}
			}

			base.OnMouseClick(e);
		}

		public override void ShowProgress()
		{
			// Calls from other threads are posted to the UI thread and return before the wheel is
			// shown.
			if (InvokeRequired)
			{
				BeginInvoke(new Action(delegate { ShowProgress(); }));
				return;
			}

			ProgressWheel.ShowProgressWheel(progressWheel);
		}

		public override void HideProgress()
		{
			if (InvokeRequired)
			{
				BeginInvoke(new Action(delegate { HideProgress(); }));
				return;
			}

			ProgressWheel.HideProgressWheel(progressWheel);
		}

		public override void UpdateText(string key, string text)
		{
			if (InvokeRequired)
			{
				// UpdateText is posted to the UI thread in the same way, so it returns before the
				// state has changed.
				BeginInvoke(new UpdateTextDelegate(UpdateText), key, text);
				return;
			}

			// Null text is ignored, but empty text still counts; an empty scanning string switches
			// the help line to scanning.
			if (text == null || string.IsNullOrEmpty(key))
				return;

			bool valid = false;

			switch (key)
			{
				case priceKey:
					{
						// The price is formatted with the invariant culture into the template,
						// replacing the no-price suffix.
						paragraph1 = Resources.Paragraph1 + string.Format(System.Globalization.CultureInfo.InvariantCulture, Resources.PriceTemplate, text);
						valid = true;
						break;
					}
				case manualConnectKey:
					{
						manualConnect = text;
						// Both help sizes are re-measured with the manual-connect strings so the
						// right-aligned link rectangle fits the new link.
						helpSize = TextRenderer.MeasureText(Resources.ManualConnectInfo + Resources.ManualConnectLink, Font, proposedSize, singleLine);
						helpLinkSize = TextRenderer.MeasureText(Resources.ManualConnectLink, Font, proposedSize, singleLine);
						valid = true;
						break;
					}
				case scanningKey:
					{
						scanning = text;
						// Only the total width changes here; helpLinkSize keeps its earlier value.
						helpSize = TextRenderer.MeasureText(Resources.Scanning, Font, proposedSize, singleLine);
						valid = true;
						break;
					}
			}

			if (valid)
			{
				Invalidate();
			}
		}

		private delegate void UpdateTextDelegate(string key, string text);

		/// <summary>
		/// When shadowColor is not Empty, the text is drawn once one pixel lower in that color and
		/// then again on top, which gives a drop shadow.
		/// </summary>
		private static void DrawText(IDeviceContext g, Rectangle textBounds, Font buttonFont, Color buttonFontColor, Color shadowColor, string buttonText, TextFormatFlags textFormat)
		{
			if (!shadowColor.IsEmpty)
			{
				Rectangle textRect = new Rectangle(textBounds.X, textBounds.Y + 1, textBounds.Width, textBounds.Height);
				TextRenderer.DrawText(g, buttonText, buttonFont, textRect, shadowColor, Color.Transparent, textFormat);
			}
			TextRenderer.DrawText(g, buttonText, buttonFont, textBounds, buttonFontColor, Color.Transparent, textFormat);
		}

		protected override void Dispose(bool disposing)
		{
			// Fields are set to null after disposal, so a second Dispose skips them.
			if (disposing)
			{
				if (h1Font != null)
				{
					h1Font.Dispose();
					h1Font = null;
				}
				if (h2Font != null)
				{
					h2Font.Dispose();
					h2Font = null;
				}
				if (stepFont != null)
				{
					stepFont.Dispose();
					stepFont = null;
				}
				if (phoneBitmap != null)
				{
					phoneBitmap.Dispose();
					phoneBitmap = null;
				}
				if (usb != null)
				{
					usb.Dispose();
					usb = null;
				}
				if (logo != null)
				{
					logo.Dispose();
					logo = null;
				}
				if (texture != null)
				{
					texture.Dispose();
					texture = null;
				}
				if (radialBG != null)
				{
					radialBG.Dispose();
					radialBG = null;
				}
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
	}
}
