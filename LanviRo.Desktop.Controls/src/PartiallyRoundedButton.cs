/*
 * Draws a button entirely by hand: a rounded gradient face, an outline, and its own looks for
 * pressed, toggled, disabled and focused. The face rectangle is inset on every side by
 * FocusBorderSize and recomputed when the handle is created and on each resize. OnPaint clips the
 * control to that rectangle and then paints in a fixed order: background, outline, toggle, image,
 * inset, text, focus, so later layers cover earlier ones. The mouse, key and focus handlers set
 * buttonState and mouseDown and then repaint, while ToggleState is a lasting state set by callers.
 * Background-erase messages are dropped so the hand-drawn face is not wiped between paints.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Security.Permissions;
using System.Windows.Forms;

namespace LanviRo.Desktop.Controls
{
    public class PartiallyRoundedButton : Button
    {
        #region Properties
        /// <summary>
        /// Used both as the inset of the face rectangle and as the width of the focus pen.
        /// </summary>
        private int FocusBorderSize { get; set; }

        private readonly Color borderColor = Color.FromArgb(152, 156, 162);
        private readonly Color pressedStateStartColor = Color.FromArgb(79, 83, 86);
        private readonly Color pressedStateEndColor = Color.FromArgb(152, 156, 162);
        private readonly Color toggleStateStartColor = Color.FromArgb(79, 83, 86);
        private readonly Color toggleStateEndColor = Color.FromArgb(110, 113, 115);
        private readonly Color topLineColor = Color.FromArgb(227, 229, 231);

        /// <summary>
        /// Pressed while a mouse button or Space is held, and None otherwise; DrawBackground and
        /// DrawInset read it.
        /// </summary>
        private State buttonState = State.None;
        /// <summary>
        /// Records that the press began on this button, so re-entering with the left button still
        /// held restores the pressed look.
        /// </summary>
        private bool mouseDown;
        /// <summary>
        /// Cached so that each paint can use it without recomputing; it is refreshed in
        /// OnHandleCreated and OnSizeChanged.
        /// </summary>
        private Rectangle buttonFaceRectangle;


        private Color backColorStart = Color.FromArgb(236, 237, 239);
        public Color BackColorStart
        {
            get { return backColorStart; }
            set { backColorStart = value; }
        }

        private Color backColorEnd = Color.FromArgb(206, 206, 208);
        public Color BackColorEnd
        {
            get { return backColorEnd; }
            set { backColorEnd = value; }
        }

        private float cornerRadius;
        public float CornerRadius
        {
            get { return cornerRadius; }
            set { cornerRadius = value; }
        }

        private State toggleState = State.None;
        /// <summary>
        /// The setter calls Refresh, so the toggled fill appears at once rather than on the next
        /// paint.
        /// </summary>
        public State ToggleState
        {
            get { return toggleState; }
            set
            {
                toggleState = value;
                Refresh();
            }
        }

        #endregion

        #region PartiallyRoundedButton constructor
        public PartiallyRoundedButton()
        {
            DoubleBuffered = true;
            SetStyle(ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
            UpdateStyles();

            // With a zero border size and transparent hover and down colours, the base button adds
            // nothing visible over the custom drawing.
            FlatStyle = FlatStyle.Standard;
            FlatAppearance.BorderSize = 0;
            FlatAppearance.MouseOverBackColor = Color.Transparent;
            FlatAppearance.MouseDownBackColor = Color.Transparent;

            FocusBorderSize = 2;
        }
        #endregion

        #region Paint
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // The face rectangle is computed when the handle is created and again on every
            // resize. Each side is inset by FocusBorderSize: a 100x30
            // button gets a face of (2, 2, 96, 26).
            buttonFaceRectangle = GetButtonFaceRectangle();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            buttonFaceRectangle = GetButtonFaceRectangle();
            // Invalidate is needed because the face rectangle, and with it every layer, has
            // changed size.
            Invalidate();
        }

        Rectangle GetButtonFaceRectangle()
        {
            int width = Width - 2 * FocusBorderSize;
            int height = Height - 2 * FocusBorderSize;
            int x = FocusBorderSize;
            int y = FocusBorderSize;

            return new Rectangle(x, y, width, height);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            using (GraphicsPath path = new GraphicsPath())
            {
                path.AddRectangle(buttonFaceRectangle);
                // The window region is reset to the face rectangle on every paint, so the
                // FocusBorderSize margin around it is cut away from the control.
                Region = new Region(path);
            }

            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            DrawBackground(e.Graphics);
            DrawOutline(e.Graphics);
            DrawToggle(e.Graphics);
            DrawImage(e.Graphics);
            DrawInset(e.Graphics);
            DrawText(e.Graphics);
            DrawFocus(e.Graphics);
        }

        private void DrawBackground(Graphics graphics)
        {
            // Alpha 255 when idle and 0 when pressed. When pressed, the light fill and top line
            // below become invisible and the dark pressed gradient painted first shows through.
            int transparentValue = buttonState == State.None ? 255 : 0;

            // An alpha of 1 keeps the flat border colour practically invisible.
            FlatAppearance.BorderColor = Color.FromArgb(1, backColorStart); // Virutally invisible

            Rectangle rect = buttonFaceRectangle;
            // One pixel is removed from the width and height so the right and bottom edges of the
            // path fall inside the face.
            rect.Width -= 1;
            rect.Height -= 1;
            using (GraphicsPath path = ExtendedGraphics.RoundRect(rect, CornerRadius))
            {
                using (LinearGradientBrush brush = new LinearGradientBrush(rect, pressedStateStartColor, pressedStateEndColor, LinearGradientMode.Vertical))
                {
                    graphics.FillPath(brush, path);
                }

                SetClip(graphics);
                graphics.ResetClip();

                using (LinearGradientBrush brush = new LinearGradientBrush(rect, Color.FromArgb(transparentValue, backColorStart), Color.FromArgb(transparentValue, backColorEnd), LinearGradientMode.Vertical))
                {
                    graphics.FillPath(brush, path);
                }

                // The highlight line is shortened by both corner radii and starts one radius in.
                // With a 95-wide rect and radius 4 it starts 4 pixels right of the rect's left
                // edge and is 87 wide.
                rect.Width -= ((int)CornerRadius * 2);
                using (Pen pen = new Pen(Color.FromArgb(transparentValue, topLineColor)))
                {
                    Rectangle line = new Rectangle(rect.Left + (int)CornerRadius, 0, rect.Width, 1);
                    graphics.DrawRectangle(pen, line);
                }
            }
        }

        private void SetClip(Graphics graphics)
        {
            // Shrinks the face by one pixel on the top and left and by two more on the right and
            // bottom, giving the inner edge of the outline.
            Rectangle rect = buttonFaceRectangle;
            ++rect.X;
            ++rect.Y;
            rect.Width -= 3;
            rect.Height -= 3;

            using (GraphicsPath path = ExtendedGraphics.RoundRect(rect, CornerRadius))
            {
                graphics.SetClip(path);
            }
        }

        private void DrawOutline(Graphics graphics)
        {
            Rectangle rect = buttonFaceRectangle;
            rect.Width -= 1;
            rect.Height -= 1;

            // Both gradient ends are the same colour, so the outline is drawn as a single solid
            // colour.
            Color startColor = borderColor;
            Color endColor = borderColor;

            using (GraphicsPath path = ExtendedGraphics.RoundRect(rect, CornerRadius))
            {
                using (LinearGradientBrush brush = new LinearGradientBrush(rect, startColor, endColor, LinearGradientMode.Vertical))
                {
                    using (Pen pen = new Pen(brush))
                    {
                        graphics.DrawPath(pen, path);
                    }
                }
            }
        }

        /// <summary>
        /// Only drawn while pressed: a dark surround fading to a faint centre, giving a sunken
        /// look.
        /// </summary>
        private void DrawInset(Graphics graphics)
        {
            if (buttonState == State.None) return;

            float textureScale = 10;
            int centerOpacity = 100;
            int surroundOpacity = 255;

            Rectangle rect = buttonFaceRectangle;
            rect.Width -= 1;
            rect.Height -= 1;

            using (GraphicsPath path = ExtendedGraphics.RoundRect(rect, CornerRadius))
            {
                using (PathGradientBrush brush = new PathGradientBrush(path))
                {
                    brush.CenterColor = Color.FromArgb(centerOpacity, Color.FromArgb(152, 156, 162));
                    // FocusScales leaves the centre colour over most of the face. At a width of
                    // 100 the x scale is (100 − 10) / 100 = 0.9, so the shading is confined to the
                    // outer rim.
                    brush.FocusScales = new PointF((Width - textureScale) / Width, (Height - textureScale) / Height);
                    brush.SurroundColors = new Color[] { Color.FromArgb(surroundOpacity, Color.FromArgb(81, 81, 81)) };
                    graphics.FillPath(brush, path);
                }
            }
        }

        private void DrawToggle(Graphics graphics)
        {
            // Draws nothing unless ToggleState is something other than None; otherwise it covers
            // the background with the darker toggle gradient.
            if (ToggleState == State.None) return;

            Rectangle rect = buttonFaceRectangle;
            rect.Width -= 1;
            rect.Height -= 1;

            using (GraphicsPath path = ExtendedGraphics.RoundRect(rect, CornerRadius))
            {
                using (LinearGradientBrush brush = new LinearGradientBrush(rect, toggleStateStartColor, toggleStateEndColor, LinearGradientMode.Vertical))
                {
                    graphics.FillPath(brush, path);
                }
            }
        }

        private void DrawImage(Graphics graphics)
        {
            if (Image == null) return;

            // Padding that keeps the image away from the face edges for the aligned cases.
            int hPadding = 8;
            int vPadding = 8;

            Image image = Image;
            // The TopLeft placement is the starting value, so any ImageAlign value without its own
            // case still draws there.
            Rectangle rect = new Rectangle(buttonFaceRectangle.Left + hPadding, buttonFaceRectangle.Top + vPadding, image.Width, image.Height);

            switch (ImageAlign)
            {
                case ContentAlignment.MiddleCenter:
                    rect = new Rectangle((buttonFaceRectangle.Left + buttonFaceRectangle.Width) / 2 - image.Width / 2,
                                         buttonFaceRectangle.Height / 2 - image.Height / 2,
                                         image.Width,
                                         image.Height);
                    break;
                case ContentAlignment.TopLeft:
                    rect = new Rectangle(buttonFaceRectangle.Left + hPadding,
                                         buttonFaceRectangle.Top + vPadding,
                                         image.Width,
                                         image.Height);
                    break;
                case ContentAlignment.TopCenter:
                    rect = new Rectangle(buttonFaceRectangle.Left + (buttonFaceRectangle.Width - image.Width) / 2,
                                         buttonFaceRectangle.Top + 2,
                                         image.Width,
                                         image.Height);
                    break;
                case ContentAlignment.TopRight:
                    rect = new Rectangle(buttonFaceRectangle.Width - hPadding - image.Width,
                                         buttonFaceRectangle.Top + vPadding,
                                         image.Width,
                                         image.Height);
                    break;
                case ContentAlignment.MiddleLeft:
                    rect = new Rectangle(buttonFaceRectangle.Left + hPadding,
                                         buttonFaceRectangle.Height / 2 - image.Height / 2,
                                         image.Width,
                                         image.Height);
                    break;
                case ContentAlignment.MiddleRight:
                    rect = new Rectangle(buttonFaceRectangle.Width - hPadding - image.Width,
                                         buttonFaceRectangle.Height / 2 - image.Height / 2,
                                         image.Width,
                                         image.Height);
                    break;
                case ContentAlignment.BottomLeft:
                    rect = new Rectangle(buttonFaceRectangle.Left + hPadding,
                                         buttonFaceRectangle.Height - vPadding - image.Height,
                                         image.Width,
                                         image.Height);
                    break;
                case ContentAlignment.BottomCenter:
                    rect = new Rectangle(buttonFaceRectangle.Width / 2 - image.Width / 2,
                                         buttonFaceRectangle.Height - vPadding - image.Height,
                                         image.Width,
                                         image.Height);
                    break;
                case ContentAlignment.BottomRight:
                    rect = new Rectangle(buttonFaceRectangle.Width - hPadding - image.Width,
                                         buttonFaceRectangle.Height - vPadding - image.Height,
                                         image.Width,
                                         image.Height);
                    break;
                default:
                    break;
            }

            graphics.DrawImage(image, rect);

            // Called only from here, so the disabled wash is painted only when Image is set.
            if (!Enabled) DrawDisabled(graphics);

            image = null;
        }

        private void DrawDisabled(Graphics graphics)
        {
            int centerOpacity = 200;

            Rectangle rect = buttonFaceRectangle;
            rect.Width -= 1;
            rect.Height -= 1;

            using (GraphicsPath path = ExtendedGraphics.RoundRect(rect, CornerRadius))
            {
                using (PathGradientBrush brush = new PathGradientBrush(path))
                {
                    brush.CenterColor = Color.FromArgb(centerOpacity, Color.FromArgb(236, 237, 239));
                    // FocusScales of 0.9 keeps the pale, mostly opaque centre over most of the
                    // face, with the faint border tint only near the edge.
                    brush.FocusScales = new PointF(0.9f, 0.9f);
                    brush.SurroundColors = new Color[] { Color.FromArgb(80, borderColor) };

                    graphics.FillPath(brush, path);
                }
            }
        }

        private void DrawText(Graphics graphics)
        {
            if (string.IsNullOrEmpty(Text)) return;

            // Disabled text is drawn in gray whatever ForeColor is.
            Color drawColor = Enabled ? ForeColor : Color.Gray;

            StringFormat stringFormat = StringFormatAlignment(TextAlign);
            // Text is laid out in the full client area, not the inset face, and is shifted by
            // Padding.Left only when it is aligned to the left.
            Rectangle rect = ClientRectangle;

            if (stringFormat.Alignment == StringAlignment.Near)
                rect.X += Padding.Left;

            using (SolidBrush brush = new SolidBrush(drawColor))
            {
                graphics.DrawString(Text, Font, brush, rect, stringFormat);
            }
        }

        private void DrawFocus(Graphics graphics)
        {
            // Drawn only while the button has focus; the standard cue is turned off by
            // ShowFocusCues.
            if (!Focused) return;

            Rectangle rect = buttonFaceRectangle;
            // Grows the face by one pixel to the left and top and by one in width and height, so
            // the stroke of width FocusBorderSize sits in the margin around the face.
            --rect.X;
            --rect.Y;
            ++rect.Height;
            ++rect.Width;

            using (Pen pen = new Pen(Color.DimGray, FocusBorderSize))
            {
                ExtendedGraphics.DrawOuterStroke(graphics, rect, pen, CornerRadius);
            }
        }

        /// <summary>
        /// Maps the nine ContentAlignment values to a StringFormat: the row (top, middle, bottom)
        /// sets LineAlignment and the column (left, centre, right) sets Alignment. For example,
        /// BottomRight gives Far and Far.
        /// </summary>
        private static StringFormat StringFormatAlignment(ContentAlignment textAlign)
        {
            var stringFormat = new StringFormat();

            switch (textAlign)
            {
                case ContentAlignment.TopLeft:
                case ContentAlignment.TopCenter:
                case ContentAlignment.TopRight:
                    stringFormat.LineAlignment = StringAlignment.Near;
                    break;
                case ContentAlignment.MiddleRight:
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.MiddleCenter:
                    stringFormat.LineAlignment = StringAlignment.Center;
                    break;
                case ContentAlignment.BottomLeft:
                case ContentAlignment.BottomCenter:
                case ContentAlignment.BottomRight:
                    stringFormat.LineAlignment = StringAlignment.Far;
                    break;
            }

            switch (textAlign)
            {
                case ContentAlignment.TopLeft:
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.BottomLeft:
                    stringFormat.Alignment = StringAlignment.Near;
                    break;
                case ContentAlignment.TopCenter:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.BottomCenter:
                    stringFormat.Alignment = StringAlignment.Center;
                    break;
                case ContentAlignment.TopRight:
                case ContentAlignment.MiddleRight:
                case ContentAlignment.BottomRight:
                    stringFormat.Alignment = StringAlignment.Far;
                    break;
            }

            return stringFormat;
        }
        #endregion

        #region States

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            // Refresh repaints at once, so the gray text and disabled wash track the Enabled
            // value.
            Refresh();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            buttonState = State.Pressed;
            mouseDown = true;
            // Releases mouse capture, so dragging off the held button raises MouseLeave and coming
            // back raises MouseEnter. The pressed look is kept because mouseDown stays true.
            Capture = false;

            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Releasing the button clears both flags, wherever the press began.
            base.OnMouseUp(e);
            buttonState = State.None;
            mouseDown = false;

            Refresh();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);

            // Restores the pressed look only if the left button is still down and the press
            // started on this button.
            if (((MouseButtons & MouseButtons.Left) != 0) && mouseDown)
            {
                buttonState = State.Pressed;
                Refresh();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // mouseDown is left set here, so that OnMouseEnter can recognise a return while the
            // button is still held.
            buttonState = State.None;
            Refresh();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            buttonState = State.None;
            // Losing focus clears both flags, so a press interrupted by a focus change does not
            // stay drawn as pressed.
            mouseDown = false;
            Refresh();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Only a plain Space counts as a press; KeyData includes modifiers, so Shift+Space
            // does not match.
            if (e.KeyData == Keys.Space)
            {
                buttonState = State.Pressed;
                mouseDown = true;
            }
        }

        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            Invalidate();
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            // Any key release clears the pressed state, not only Space.
            buttonState = State.None;
            mouseDown = false;
            Refresh();
        }

        protected override bool ShowFocusCues
        {
            get
            {
                // Turns off the system focus rectangle; DrawFocus paints the focus ring instead.
                return false;
            }
        }

        #endregion

        #region Eliminate Flash On Resize

        private const int WM_ERASEBKGND = 0x0014;

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref Message m)
        {
            // Setting Msg to 0 turns the message into WM_NULL, so the base window procedure never
            // erases the background before OnPaint draws.
            if (WM_ERASEBKGND == m.Msg)
                m.Msg = 0;
            base.WndProc(ref m);
        }

        #endregion

        /// <summary>
        /// Hides the inherited Button.Image; DrawImage reads only this property.
        /// </summary>
        public Image Image { get; set; }
    }
}
