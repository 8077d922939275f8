/*
 * Shows a borderless, top-most popup that a 10 ms timer slides up from the bottom of the primary
 * screen's working area, holds, then slides back down and closes. Show sets the texts, grows the
 * window to fit its layout rectangles, parks it just below the working area and works out per-tick
 * pixel steps. OnTimerTick then moves the state through Appearing, Visible and Disappearing. The
 * mouse handlers keep hover flags that OnPaint reads to pick fonts, colours, focus frames and the
 * close sprite frame, and that OnMouseUp reads to choose between closing and the two click events.
 * The whole-window hover flag also holds the popup in place or pulls it back up.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace LanviRo.Desktop.Views
{
    /// <summary>
    /// A small window that slides up above the taskbar with a title, a line of text and a link,
    /// stays for a while and slides away again, then closes and disposes itself. Clicks on the
    /// title raise TitleClick, on the link ContentClick (when ContentClickable); the close
    /// sprite closes it at once. While the mouse is over it, it stays.
    /// </summary>
    public class TaskbarNotifier : Form
    {
        /// <summary>
        /// Hidden is both the starting state and the state set just before Close; the timer only
        /// acts on the other three.
        /// </summary>
        private enum NotifierState
        {
            Hidden,
            Appearing,
            Visible,
            Disappearing
        }

        /// <summary>
        /// Timer period in milliseconds; Step divides slide times by it to get a tick count.
        /// </summary>
        private const int TimerInterval = 10;
        /// <summary>
        /// Horizontal gap between the window's right edge and the right edge of the working area.
        /// </summary>
        private const int ScreenMargin = 10;
        /// <summary>
        /// Smallest side given to the close hit area, so even a tiny sprite gets a 12-pixel target;
        /// half of it, 6, is also the narrowest sprite frame that is drawn as a bitmap.
        /// </summary>
        private const int MinimumCloseSize = 12;

        private readonly Timer timer = new Timer();
        private NotifierState state = NotifierState.Hidden;
        private Image backgroundBitmap;
        private Image closeBitmap;
        private Point closePosition;
        private string titleText = string.Empty;
        private string contentText = string.Empty;
        private string content2Text = string.Empty;
        /// <summary>
        /// Top at which the window sits fully shown, flush with the bottom of the working area;
        /// both slide phases measure against it.
        /// </summary>
        private int finalTop;
        private int showStep;
        private int hideStep;
        /// <summary>
        /// End of the Visible phase, set again each time the window reaches or returns to finalTop.
        /// </summary>
        private DateTime visibleUntil;
        private int timeToStay;
        /// <summary>
        /// Set by mouse enter and move, cleared by leave; it keeps the window in Visible and pulls
        /// it back up from Disappearing.
        /// </summary>
        private bool mouseOver;
        private bool mouseOverTitle;
        private bool mouseOverContent;
        private bool mouseOverClose;

        /// <summary>
        /// Both events start with an empty handler, so raising them needs no null check.
        /// </summary>
        public event EventHandler TitleClick = delegate { };
        public event EventHandler ContentClick = delegate { };

        public TaskbarNotifier()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            TopMost = true;
            BackColor = Color.WhiteSmoke;
            BackgroundImageLayout = ImageLayout.Stretch;
            DoubleBuffered = true;
            // Default size; SetBackgroundBitmap replaces it with the bitmap's size, and FitToText
            // can only enlarge it.
            Size = new Size(200, 80);

            NormalTitleColor = HoverTitleColor = Color.Black;
            NormalContentColor = HoverContentColor = Content2Color = Color.Black;
            // Every font starts as the form's own Font object, shared rather than copied.
            NormalTitleFont = HoverTitleFont = NormalContentFont = HoverContentFont = Content2Font = Font;
            // The default rectangles stack title, second line and link inside 200 by 80: the union
            // reaches right 195 and bottom 75, and with FitToText's 5-pixel margin that gives
            // exactly 200 by 80.
            TitleRectangle = new Rectangle(5, 3, 190, 20);
            Content2Rectangle = new Rectangle(5, 28, 190, 22);
            ContentRectangle = new Rectangle(5, 50, 190, 25);
            ContentClickable = true;
            EnableSelectionRectangle = true;

            timer.Interval = TimerInterval;
            timer.Tick += OnTimerTick;
        }

        #region Appearance

        public Color NormalTitleColor { get; set; }
        public Color HoverTitleColor { get; set; }
        public Color NormalContentColor { get; set; }
        public Color HoverContentColor { get; set; }
        public Color Content2Color { get; set; }
        public Font NormalTitleFont { get; set; }
        public Font HoverTitleFont { get; set; }
        public Font NormalContentFont { get; set; }
        public Font HoverContentFont { get; set; }
        public Font Content2Font { get; set; }
        public Rectangle TitleRectangle { get; set; }
        public Rectangle ContentRectangle { get; set; }
        public Rectangle Content2Rectangle { get; set; }

        /// <summary>
        /// Draws a frame round the title or link while the mouse is over it.
        /// </summary>
        public bool EnableSelectionRectangle { get; set; }

        public bool ContentClickable { get; set; }

        /// <summary>
        /// The window takes the bitmap's size; pixels of the transparent colour are left out.
        /// </summary>
        public void SetBackgroundBitmap(Image image, Color transparencyColor)
        {
            // Kept apart from BackgroundImage because OnPaint checks it to decide whether to draw
            // the fallback band and border.
            backgroundBitmap = image;
            BackgroundImage = image;
            TransparencyKey = transparencyColor;
            // A null image leaves the current size as it is.
            if (image != null)
                Size = image.Size;
        }

        /// <summary>
        /// The close sprite holds three states side by side (normal, hover, pressed); the first
        /// two are used. It is drawn at the given point.
        /// </summary>
        public void SetCloseBitmap(Image image, Color transparencyColor, Point position)
        {
            closeBitmap = image;
            closePosition = position;
        }

        #endregion

        /// <summary>
        /// Shows the window: it slides up over timeToShow milliseconds, stays timeToStay
        /// milliseconds and slides down over timeToHide milliseconds.
        /// </summary>
        public void Show(string title, string content2, string content, int timeToShow, int timeToStay, int timeToHide)
        {
            // Null texts become empty, so the Length checks in OnMouseMove and the drawing calls
            // always get a string.
            titleText = title ?? string.Empty;
            content2Text = content2 ?? string.Empty;
            contentText = content ?? string.Empty;
            this.timeToStay = timeToStay;

            // Must run before Height is read, because finalTop and both step sizes depend on the
            // final size.
            FitToText();
            Rectangle workingArea = Screen.PrimaryScreen.WorkingArea;
            // Example: with a working-area bottom of 1040 and a height of 80, finalTop is 960 and
            // the window starts at Top 1040, just out of view.
            finalTop = workingArea.Bottom - Height;
            Left = workingArea.Right - Width - ScreenMargin;
            Top = workingArea.Bottom;
            // Computed after FitToText because Step divides the current Height.
            showStep = Step(timeToShow);
            hideStep = Step(timeToHide);

            // The state is set before the window is shown and the timer started, so the first tick
            // already moves it up.
            state = NotifierState.Appearing;
            Show();
            timer.Start();
        }

        /// <summary>
        /// The popup appears without taking focus from the window the user is working in.
        /// </summary>
        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        /// <summary>
        /// Pixels to move on each tick so the slide takes the given time.
        /// </summary>
        private int Step(int milliseconds)
        {
            // Example: 500 ms gives 50 ticks, and an 80-pixel window moves 80/50 = 1 pixel per
            // tick, so the slide takes 80 ticks; 200 ms gives 20 ticks at 4 pixels each. Zero or
            // negative times count as one tick, which moves the whole height in one step.
            int ticks = Math.Max(1, milliseconds / TimerInterval);
            return Math.Max(1, Height / ticks);
        }

        /// <summary>
        /// Grows the window so that every text area and the close sprite lie inside it.
        /// </summary>
        private void FitToText()
        {
            // With no close sprite, CloseRectangle is empty at the origin and adds nothing beyond
            // the top-left corner.
            Rectangle bounds = Rectangle.Union(Rectangle.Union(TitleRectangle, ContentRectangle), Content2Rectangle);
            bounds = Rectangle.Union(bounds, CloseRectangle);
            // Adds a 5-pixel margin past the lowest and rightmost area; Math.Max keeps the window
            // from ever shrinking here.
            Size = new Size(Math.Max(Width, bounds.Right + 5), Math.Max(Height, bounds.Bottom + 5));
        }

        private Rectangle CloseRectangle
        {
            get
            {
                // The empty rectangle makes hit tests fail and DrawCloseSprite return early.
                if (closeBitmap == null)
                    return Rectangle.Empty;
                // The sprite holds three frames, so one frame is a third of its width: a 36 by 12
                // sprite gives a 12 by 12 area, and an 18 by 8 sprite gives 6 by 8, raised to 12
                // by 12.
                return new Rectangle(closePosition, new Size(Math.Max(MinimumCloseSize, closeBitmap.Width / 3),
                                                             Math.Max(MinimumCloseSize, closeBitmap.Height)));
            }
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            switch (state)
            {
                case NotifierState.Appearing:
                    // Clamping lets Top land exactly on finalTop, which the equality test below
                    // relies on.
                    Top = Math.Max(finalTop, Top - showStep);
                    if (Top == finalTop)
                    {
                        state = NotifierState.Visible;
                        // The stay time counts from the moment the window is fully up, not from
                        // Show.
                        visibleUntil = DateTime.Now.AddMilliseconds(timeToStay);
                    }
                    break;
                case NotifierState.Visible:
                    // Hovering keeps the window up past the deadline; it leaves only once the
                    // mouse is away and the time has passed.
                    if (!mouseOver && DateTime.Now >= visibleUntil)
                        state = NotifierState.Disappearing;
                    break;
                case NotifierState.Disappearing:
                    if (mouseOver)
                    {
                        // Back up while the user looks at it.
                        Top = finalTop;
                        // The stay time restarts in full after the window is pulled back up.
                        state = NotifierState.Visible;
                        visibleUntil = DateTime.Now.AddMilliseconds(timeToStay);
                        break;
                    }
                    Top += hideStep;
                    // finalTop + Height is the working-area bottom, where the window started, so
                    // it is now fully out of view.
                    if (Top >= finalTop + Height)
                    {
                        state = NotifierState.Hidden;
                        // The timer is stopped before Close, so no tick runs on a closed form;
                        // Close on a modeless form also disposes it, and Dispose releases the
                        // timer.
                        timer.Stop();
                        Close();
                    }
                    break;
            }
        }

        #region Painting and mouse

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            // Without a backdrop, or with one under 2 pixels wide, a plain band and a gray border
            // are drawn instead.
            if (backgroundBitmap == null || backgroundBitmap.Width < 2)
            {
                // Without a real backdrop a band behind the title keeps light title text readable.
                using (var band = new SolidBrush(Color.SteelBlue))
                    g.FillRectangle(band, 0, 0, Width, TitleRectangle.Bottom + 2);
                using (var pen = new Pen(Color.Gray))
                    g.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
            }

            // The sprite is drawn before the text, so overlapping text lands on top of it.
            DrawCloseSprite(g);

            // NoPrefix shows ampersands literally; long text wraps and ends with an ellipsis
            // inside its rectangle.
            const TextFormatFlags flags = TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix;
            TextRenderer.DrawText(g, titleText, mouseOverTitle ? HoverTitleFont : NormalTitleFont, TitleRectangle,
                                  mouseOverTitle ? HoverTitleColor : NormalTitleColor, flags);
            // The second line has a single style, because it is never hovered or clickable.
            TextRenderer.DrawText(g, content2Text, Content2Font, Content2Rectangle, Content2Color, flags);
            TextRenderer.DrawText(g, contentText, mouseOverContent ? HoverContentFont : NormalContentFont, ContentRectangle,
                                  mouseOverContent ? HoverContentColor : NormalContentColor, flags);

            // Focus frames are drawn last, over the text they surround.
            if (EnableSelectionRectangle)
            {
                if (mouseOverTitle)
                    ControlPaint.DrawFocusRectangle(g, TitleRectangle);
                if (mouseOverContent)
                    ControlPaint.DrawFocusRectangle(g, ContentRectangle);
            }
        }

        private void DrawCloseSprite(Graphics g)
        {
            Rectangle closeRect = CloseRectangle;
            if (closeRect.IsEmpty)
                return;
            int frameWidth = closeBitmap.Width / 3;
            // Frames narrower than 6 pixels are drawn as a cross instead; for example, a
            // 15-pixel-wide sprite gives 5-pixel frames and gets the cross.
            if (frameWidth >= MinimumCloseSize / 2)
            {
                // The normal frame starts at x 0 and the hover frame at frameWidth; the third
                // frame is never read.
                var source = new Rectangle(mouseOverClose ? frameWidth : 0, 0, frameWidth, closeBitmap.Height);
                // The frame is scaled into closeRect, which may be larger than the frame because
                // of MinimumCloseSize.
                g.DrawImage(closeBitmap, closeRect, source, GraphicsUnit.Pixel);
            }
            else
            {
                using (var pen = new Pen(mouseOverClose ? Color.White : Color.LightGray, 2))
                {
                    // The two diagonals are inset 3 pixels from each corner of the close area.
                    g.DrawLine(pen, closeRect.Left + 3, closeRect.Top + 3, closeRect.Right - 3, closeRect.Bottom - 3);
                    g.DrawLine(pen, closeRect.Right - 3, closeRect.Top + 3, closeRect.Left + 3, closeRect.Bottom - 3);
                }
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            mouseOver = true;
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            mouseOver = false;
            // All hover flags are cleared so nothing stays highlighted, and the window repaints
            // without them.
            mouseOverTitle = mouseOverContent = mouseOverClose = false;
            Cursor = Cursors.Default;
            Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            mouseOver = true;
            // An empty title has no hot area, so it cannot be hovered or clicked.
            bool overTitle = TitleRectangle.Contains(e.Location) && titleText.Length > 0;
            // The link only counts as hovered when it is clickable and has text.
            bool overContent = ContentClickable && ContentRectangle.Contains(e.Location) && contentText.Length > 0;
            bool overClose = CloseRectangle.Contains(e.Location);
            // Repaints and changes the cursor only when a flag changes, not on every mouse move.
            if (overTitle != mouseOverTitle || overContent != mouseOverContent || overClose != mouseOverClose)
            {
                mouseOverTitle = overTitle;
                mouseOverContent = overContent;
                mouseOverClose = overClose;
                Cursor = overTitle || overContent || overClose ? Cursors.Hand : Cursors.Default;
                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Only left-button releases act; the hover flags set by the last move decide what was
            // hit.
            if (e.Button != MouseButtons.Left)
                return;
            // Close is checked first, so it wins when its area overlaps the title or the link.
            if (mouseOverClose)
            {
                // Stopping the timer first keeps a pending tick from running on the closing form.
                timer.Stop();
                Close();
            }
            else if (mouseOverTitle)
            {
                TitleClick(this, EventArgs.Empty);
            }
            else if (mouseOverContent)
            {
                ContentClick(this, EventArgs.Empty);
            }
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The timer belongs to the form and is stopped and released with it.
                timer.Stop();
                timer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
