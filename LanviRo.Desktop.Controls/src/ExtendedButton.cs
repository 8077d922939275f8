/*
 * Draws a custom-painted WinForms button whose look depends on ButtonType. OnPaint builds it from
 * rounded-rectangle or arrow shapes: gradient background, outline, toggle overlay, image, pressed
 * inset, text and focus stroke, in that order. The mouse and keyboard handlers set the shared
 * buttonState and mouseDown fields and then repaint, so the pressed look follows the pointer and
 * the Space key. The face rectangle is recomputed when the handle is created and on every layout,
 * and each drawing helper reads it. Contextual and TopMenu buttons get a smaller centred face, and
 * Contextual buttons also widen to fit their text when text, size or type changes.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;


namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// Paints everything itself; the base Button still supplies click handling and the Text, Font,
    /// ImageAlign, TextAlign and Padding values that the drawing helpers read.
    /// </summary>
    public class ExtendedButton : Button
    {
        /// <summary>
        /// Pressed while a mouse press or Space key press is active on the control, None otherwise;
        /// it drives the pressed background, the inset, the text colour and the toggle image
        /// inversion.
        /// </summary>
        private State              buttonState;
        /// <summary>
        /// Remembers that a press began on this control, so coming back with the left button still
        /// held restores the pressed look; cleared on mouse up, key up and focus loss, but not on
        /// mouse leave.
        /// </summary>
        private bool               mouseDown;
        /// <summary>
        /// Area the button is drawn in, set by ButtonFaceRectangle; GetShape and every drawing
        /// helper work from it.
        /// </summary>
        private Rectangle          buttonFaceRectangle;
        private Rectangle          buttonClickableArea;
        /// <summary>
        /// Last colour chosen by DrawText, recomputed on each text draw.
        /// </summary>
        private Color              textColor;
        /// <summary>
        /// Set only through ToggleState; any value other than None makes a Toggle button paint its
        /// darker overlay and inverted image.
        /// </summary>
        private State              toggleState;
        private ButtonType         buttonType;

        public Image               Image { get; set; }
        public Image               DisabledImage { get; set; }

        public Color               BackColorStart { get; set; }
        public Color               BorderColor { get; set; }
        public Color               BackColorEnd { get; set; }
        /// <summary>
        /// Fixed palette for the disabled, password, pressed and toggled looks; unlike the public
        /// colours these cannot be changed by callers.
        /// </summary>
        private readonly Color     disabledOutlineColor = Color.FromArgb(190, 190, 190);
        private readonly Color     passwordBorderStartColor = Color.FromArgb(118, 118, 118);
        private readonly Color     passwordBorderEndColor = Color.FromArgb(195, 195, 195);
        private readonly Color     toggleButtonBorderColor = Color.FromArgb(95, 101, 104);
        private readonly Color     pressedStateStartColor = Color.FromArgb(79, 83, 86);
        private readonly Color     pressedStateEndColor = Color.FromArgb(152, 156, 162);
        private readonly Color     toggleStateStartColor = Color.FromArgb(79, 83, 86);
        private readonly Color     toggleStateEndColor = Color.FromArgb(110, 113, 115);
        private readonly Color     topLineColor = Color.FromArgb(227, 229, 231);
        private readonly Color     passwordTopLineColor = Color.FromArgb(137, 137, 137);

        /// <summary>
        /// Radius passed to the shape helpers; DrawBackground truncates it to int to keep the top
        /// highlight line clear of the rounded corners.
        /// </summary>
        public float               CornerRadius { get; set; }

        public ButtonType ButtonType
        {
            get
            {
                return buttonType;
            }

            // Calls UpdateSize so a button switched to Contextual widens to its text at once; the
            // setter itself does not repaint.
            set
            {
                buttonType = value;
                UpdateSize();
            }
        }

        public bool                EmbossedText { get; set; }

        public State ToggleState
        {
            get
            {
                return toggleState;
            }

            // Repaints immediately so the toggle overlay and inverted image appear without waiting
            // for another event.
            set
            {
                toggleState = value;
                Refresh();
            }
        }

        /// <summary>
        /// Read through Corners: true removes the rounding of both left corners.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(true)]
        [RefreshProperties(RefreshProperties.Repaint)]
        [Browsable(true)]
        [Description(@"Set to true to round the left side of the panel")]
        public bool               SquareLeft { get; set; }

        /// <summary>
        /// Read through Corners: true removes the rounding of both right corners.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(true)]
        [Category("Appearance")]
        [Description(@"Set to true to round the right side of the panel")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public bool               SquareRight { get; set; }

        /// <summary>
        /// Defaults give a light top-to-bottom gradient with a grey border. UserPaint with double
        /// buffering sends all drawing through OnPaint into an off-screen buffer, and the flat
        /// appearance is zeroed and made transparent so it adds no border or hover colour of its
        /// own.
        /// </summary>
        public ExtendedButton()
        {
            BackColorEnd = Color.FromArgb(206, 206, 208);
            BorderColor = Color.FromArgb(100, 100, 100);
            BackColorStart = Color.FromArgb(236, 237, 239);
            DoubleBuffered = true;
            SetStyle(ControlStyles.UserPaint | ControlStyles.OptimizedDoubleBuffer, true);
            UpdateStyles();
            FlatStyle = FlatStyle.Standard;
            FlatAppearance.BorderSize = 0;
            FlatAppearance.MouseOverBackColor = Color.Transparent;
            FlatAppearance.MouseDownBackColor = Color.Transparent;
        }

        /// <summary>
        /// The face must exist before the first paint, so it is computed as soon as the window
        /// handle exists.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            ButtonFaceRectangle();
            // Seeds textColor before the first DrawText call sets it.
            textColor = ForeColor;
        }

        /// <summary>
        /// Recomputes the face on every layout pass so it follows size changes.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            ButtonFaceRectangle();
        }

        /// <summary>
        /// The face is the whole client area, except for Contextual and TopMenu buttons, which are
        /// capped at 43×27, centred horizontally and aligned to the top. Example: a 63×40
        /// Contextual button gets x = (63 - 43) / 2 = 10 and a 43×27 face. The clickable area is
        /// reset to the face, and the face is also returned.
        /// </summary>
        private Rectangle ButtonFaceRectangle()
        {
            buttonFaceRectangle = ClientRectangle;
            var width = Width;
            var height = Height;
            var x = 0;
            if (ButtonType == ButtonType.Contextual || ButtonType == ButtonType.TopMenu)
            {
                if (Width > 43)
                {
                    x = (Width - 43) / 2;
                    width = 43;
                }

                if (Height > 27)
                {
                    height = 27;
                }

                buttonFaceRectangle = new Rectangle(x, 0, width, height);
            }

            buttonClickableArea = buttonFaceRectangle;
            return buttonFaceRectangle;
        }

        /// <summary>
        /// Later helpers paint over earlier ones, so the order matters. Image buttons skip the
        /// background, outline and inset and show only their image.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            using (var path = new GraphicsPath())
            {
                var sizeF = e.Graphics.MeasureString(Text, Font,
                    ClientRectangle.Width, StringFormatAlignment(TextAlign));
                sizeF.Height += 2;
                sizeF.Width += 2;
                buttonClickableArea = buttonFaceRectangle;
                buttonClickableArea.Height = ClientRectangle.Bottom - (int)sizeF.Height;
                path.AddRectangle(buttonClickableArea);
                buttonClickableArea = new Rectangle(new Point((ClientRectangle.Width - (int)sizeF.Width) / 2,
                    ClientRectangle.Bottom - (int)sizeF.Height), sizeF.ToSize());
                path.AddRectangle(buttonClickableArea);
            }

            // Anti-aliasing applies to every shape drawn below.
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            if (ButtonType != ButtonType.Image)
            {
                DrawBackground(e.Graphics);
            }

            if (ButtonType != ButtonType.NoBorder && ButtonType != ButtonType.Image)
            {
                DrawOutline(e.Graphics);
            }

            if (ButtonType == ButtonType.Toggle)
            {
                DrawToggle(e.Graphics);
            }

            DrawImage(e.Graphics);
            if (ButtonType != ButtonType.Image)
            {
                DrawInset(e.Graphics);
            }

            // Only these four types draw their Text; the others show just their shape and image.
            if ((ButtonType == ButtonType.Normal || ButtonType == ButtonType.Password || ButtonType == ButtonType.Back || ButtonType == ButtonType.Arrow))
            {
                DrawText(e.Graphics);
            }

            // Types excluded here never get a focus stroke, whatever their focus.
            if (ButtonType != ButtonType.TopMenu && ButtonType != ButtonType.Contextual && ButtonType != ButtonType.Toggle &&
                ButtonType != ButtonType.NoBorder && ButtonType != ButtonType.Image)
            {
                DrawFocus(e.Graphics);
            }
        }

        /// <summary>
        /// Fills the pressed gradient first, then paints the normal gradient over it. That gradient
        /// is at full alpha when unpressed and fully transparent when pressed, so a press reveals
        /// the darker fill underneath. The shape is one pixel smaller so its right and bottom edges
        /// stay inside the client area.
        /// </summary>
        private void DrawBackground(Graphics graphics)
        {
            var alpha = buttonState == State.None ? 255 : 0;
            // The base flat appearance's border colour gets alpha 1, which leaves it nearly
            // invisible.
            FlatAppearance.BorderColor = Color.FromArgb(1, BackColorStart);
            var r = buttonFaceRectangle;
            r.Width -= 1;
            r.Height -= 1;
            using (var path = GetShape(r))
            {
                using (LinearGradientBrush brush = new LinearGradientBrush(r, pressedStateStartColor,
                           pressedStateEndColor, 90))
                {
                    graphics.FillPath(brush, path);
                }

                SetClip(graphics);
                graphics.ResetClip();

                using (LinearGradientBrush brush = new LinearGradientBrush(r, Color.FromArgb(alpha, BackColorStart),
                           Color.FromArgb(alpha, BackColorEnd),
                           90))
                {
                    graphics.FillPath(brush, path);
                }

                // Types other than Normal, NoBorder and Arrow get a one-pixel highlight along the
                // top, shortened by the radius at each end. Example: a 100-wide face gives r.Width
                // 99; with radius 4 the line starts at r.Left + 4 and is 91 wide.
                if (ButtonType != ButtonType.Normal && ButtonType != ButtonType.NoBorder && ButtonType != ButtonType.Arrow)
                {
                    r.Width -= (int)CornerRadius * 2;
                    // Password always uses its fixed darker line; other types fade the line out
                    // while pressed, in the same way as the background.
                    if (ButtonType == ButtonType.Password)
                    {
                        using (var topLine = new Pen(passwordTopLineColor))
                        {
                            var topLineRect = new Rectangle(r.Left + (int)CornerRadius, 0, r.Width, 1);
                            graphics.DrawRectangle(topLine, topLineRect);
                        }
                    }
                    else
                    {
                        using (var topLine = new Pen(Color.FromArgb(alpha, topLineColor)))
                        {
                            var topLineRect = new Rectangle(r.Left + (int)CornerRadius, 0, r.Width, 1);
                            graphics.DrawRectangle(topLine, topLineRect);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clips to the face shape inset by one pixel on the left and top and by two pixels on the
        /// right and bottom.
        /// </summary>
        private void SetClip(Graphics graphics)
        {
            var r = buttonFaceRectangle;
            r.X += 1;
            r.Y += 1;
            r.Width -= 3;
            r.Height -= 3;
            using (var path = GetShape(r))
            {
                graphics.SetClip(path);
            }
        }

        /// <summary>
        /// Strokes the face shape with a vertical gradient pen. Its start and end colours are
        /// equal, so it draws a solid BorderColor line when enabled and light grey when disabled.
        /// Password replaces both with its dark-to-light pair regardless of Enabled.
        /// </summary>
        private void DrawOutline(Graphics graphics)
        {
            var buttonOutline = buttonFaceRectangle;
            buttonOutline.Width -= 1;
            buttonOutline.Height -= 1;
            var startColor = Enabled ? BorderColor : disabledOutlineColor;
            var endColor = Enabled ? BorderColor : disabledOutlineColor;
            if (ButtonType == ButtonType.Password)
            {
                startColor = passwordBorderStartColor;
                endColor = passwordBorderEndColor;
            }

            using (var path = GetShape(buttonOutline))
            {
                using (var brush = new LinearGradientBrush(buttonOutline, startColor, endColor,
                           LinearGradientMode.Vertical))
                {
                    using (var pen = new Pen(brush))
                    {
                        graphics.DrawPath(pen, path);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a shadow inside the face while pressed, except on Toggle and Password buttons. The
        /// path gradient runs from the dark surround colour at the edge toward a translucent
        /// centre, and FocusScales keep the centre colour over all but about 5 px per side of the
        /// control's size; a 100×30 control gives 0.9 and about 0.67. NoBorder makes the surround
        /// transparent.
        /// </summary>
        private void DrawInset(Graphics graphics)
        {
            if (buttonState == State.None || ButtonType == ButtonType.Toggle || ButtonType == ButtonType.Password)
            {
                return;
            }

            var alpha = ButtonType == ButtonType.NoBorder ? 0 : 255;
            var r = buttonFaceRectangle;
            r.Width -= 1;
            r.Height -= 1;
            using (var path = GetShape(r))
            {
                using (var brush = new PathGradientBrush(path))
                {
                    brush.CenterColor = Color.FromArgb(100, pressedStateEndColor);
                    brush.FocusScales = new PointF((Width - 10f) / Width, (Height - 10f) / Height);
                    brush.SurroundColors = new[] { Color.FromArgb(alpha, 81, 81, 81) };
                    graphics.FillPath(brush, path);
                }
            }
        }

        /// <summary>
        /// Paints the darker toggle gradient over the background whenever toggleState is not None;
        /// OnPaint calls it only for Toggle buttons.
        /// </summary>
        private void DrawToggle(Graphics graphics)
        {
            if (toggleState != State.None)
            {
                var r = buttonFaceRectangle;
                r.Width -= 1;
                r.Height -= 1;
                using (var path = GetShape(r))
                {
                    using (var brush = new LinearGradientBrush(r, toggleStateStartColor, toggleStateEndColor, 90))
                    {
                        graphics.FillPath(brush, path);
                    }
                }
            }
        }

        /// <summary>
        /// Draws nothing when Image is null. When the control is disabled, DisabledImage is used if
        /// set, otherwise Image.
        /// </summary>
        private void DrawImage(Graphics graphics)
        {
            if (Image == null)
            {
                return;
            }

            var i = Enabled ? Image : DisabledImage ?? Image;
            // Default placement, also used for TopLeft and any alignment not listed below, is 8 px
            // in from the face's top-left corner.
            var r = new Rectangle(buttonFaceRectangle.Left + 8, buttonFaceRectangle.Top + 8, i.Width,
                i.Height);
            switch (ImageAlign)
            {
                case ContentAlignment.TopCenter:
                    r = new Rectangle(buttonFaceRectangle.Left + (buttonFaceRectangle.Width - i.Width) / 2,
                        buttonFaceRectangle.Top + 2, i.Width, i.Height);
                    break;
                case ContentAlignment.TopRight:
                    r = new Rectangle(buttonFaceRectangle.Width - 8 - i.Width,
                        buttonFaceRectangle.Top + 8, i.Width, i.Height);
                    break;
                case ContentAlignment.MiddleLeft:
                    r = new Rectangle(buttonFaceRectangle.Left + 8, buttonFaceRectangle.Height / 2 - i.Height / 2,
                        i.Width, i.Height);
                    break;
                // Example: a 43×27 face at x 10 with a 16×16 image gives x = 10 + 21 - 8 = 23 and
                // y = 0 + 13 - 8 = 5.
                case ContentAlignment.MiddleCenter:
                    r = new Rectangle(
                        buttonFaceRectangle.Left + buttonFaceRectangle.Width / 2 - i.Width / 2,
                        buttonFaceRectangle.Top + buttonFaceRectangle.Height / 2 - i.Height / 2,
                        i.Width, i.Height);
                    break;
                case ContentAlignment.MiddleRight:
                    r = new Rectangle(buttonFaceRectangle.Width - 8 - i.Width,
                        buttonFaceRectangle.Height / 2 - i.Height / 2, i.Width, i.Height);
                    break;
                case ContentAlignment.BottomLeft:
                    r = new Rectangle(buttonFaceRectangle.Left + 8,
                        buttonFaceRectangle.Height - 8 - i.Height, i.Width, i.Height);
                    break;
                case ContentAlignment.BottomCenter:
                    r = new Rectangle(buttonFaceRectangle.Left + buttonFaceRectangle.Width / 2 - i.Width / 2,
                        buttonFaceRectangle.Height - i.Height, i.Width, i.Height);
                    break;
                case ContentAlignment.BottomRight:
                    r = new Rectangle(buttonFaceRectangle.Width - 8 - i.Width,
                        buttonFaceRectangle.Height - 8 - i.Height, i.Width, i.Height);
                    break;
            }

            // Draws normally when enabled or when a dedicated disabled image exists; otherwise it
            // draws a faded copy of Image.
            if (Enabled || DisabledImage != null)
            {
                // A pressed or toggled-on Toggle button draws Image with inverted colours: the
                // matrix maps each colour channel c to 1 − c and keeps alpha.
                if (ButtonType == ButtonType.Toggle && (toggleState == State.Pressed || buttonState == State.Pressed))
                {
                    var matrix = new ColorMatrix(new[]
                    {
                        new float[] { -1, 0, 0, 0, 0 }, new float[] { 0, -1, 0, 0, 0 }, new float[] { 0, 0, -1, 0, 0 },
                        new float[] { 0, 0, 0, 1, 0 }, new float[] { 1, 1, 1, 0, 1 }
                    });
                    var attributes = new ImageAttributes();
                    attributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                    graphics.DrawImage(Image, r, 0, 0, Image.Width, Image.Height, GraphicsUnit.Pixel, attributes);
                }
                else
                {
                    graphics.DrawImage(i, r);
                }
            }
            else
            {
                // Scales alpha to 40% so the image looks faded.
                ColorMatrix colorMatrix = new ColorMatrix();
                colorMatrix.Matrix33 = 0.4f;
                ImageAttributes attributes = new ImageAttributes();
                attributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                graphics.DrawImage(Image, r, 0, 0, Image.Width, Image.Height, GraphicsUnit.Pixel, attributes);
            }
        }

        /// <summary>
        /// Picks the colour from the current state, narrows the rectangle for Arrow buttons and for
        /// left padding, then hands drawing to CommonItemsPaint.DrawButtonText with an optional
        /// highlight colour.
        /// </summary>
        private void DrawText(Graphics graphics)
        {
            if (string.IsNullOrEmpty(Text))
            {
                return;
            }

            if (!Enabled)
            {
                textColor = Color.Gray;
            }
            else if (buttonState == State.Pressed)
            {
                textColor = Color.White;
            }
            else
            {
                // Enabled, unpressed buttons of every type, Password included, use ForeColor.
                textColor = ForeColor;
            }

            var fmt = StringFormatAlignment(this.TextAlign);
            var r = ClientRectangle;
            if (ButtonType == ButtonType.Arrow)
            {
                // Arrow text starts half the height in from the left, leaving room for the point;
                // a 30-high button shifts the text 15 px and narrows it by 15.
                var paddingBetweenTextButton = ClientRectangle.Height / 2;
                r = new Rectangle(ClientRectangle.Left + paddingBetweenTextButton, ClientRectangle.Top,
                    ClientRectangle.Width - paddingBetweenTextButton, ClientRectangle.Height);
            }

            // Only left-aligned text is moved by Padding.Left; other alignments ignore padding.
            if (fmt.Alignment == StringAlignment.Near)
            {
                r.X = r.X + Padding.Left;
            }

            // The highlight is white only when EmbossedText is set and the button is not pressed;
            // otherwise Color.Empty is passed.
            var highlight =
                EmbossedText && buttonState != State.Pressed ? Color.White : Color.Empty;
            CommonItemsPaint.DrawButtonText(graphics, r, Font, textColor, highlight, Text);
        }

        /// <summary>
        /// Draws a 2 px dim grey outer stroke only while the control has focus. Arrow buttons get
        /// it around the arrow path; other types except Password get it around the face, rounded
        /// according to Corners.
        /// </summary>
        private void DrawFocus(Graphics graphics)
        {
            if (Focused)
            {
                // Moves the left and top edges out by one pixel; the right and bottom edges stay
                // where they were.
                var r = buttonFaceRectangle;
                r.X -= 1;
                r.Y -= 1;
                r.Height += 1;
                r.Width += 1;

                if (ButtonType == ButtonType.Arrow)
                {
                    var path = ExtendedGraphics.RoundedArrow(r, CornerRadius);
                    using (var pen = new Pen(Color.DimGray, 2))
                    {
                        ExtendedGraphics.DrawOuterStroke(graphics, path, pen, CornerRadius);
                    }
                }
                else if (ButtonType != ButtonType.Password)
                {
                    using (var pen = new Pen(Color.DimGray, 2))
                    {
                        ExtendedGraphics.DrawOuterStroke(graphics, r, pen, CornerRadius, Corners);
                    }
                }
            }
        }

        /// <summary>
        /// Maps the nine ContentAlignment values onto StringFormat's two axes: the first switch
        /// sets the vertical LineAlignment and the second the horizontal Alignment. Any value
        /// outside the nine leaves both as a new StringFormat has them.
        /// </summary>
        private static StringFormat StringFormatAlignment(ContentAlignment textAlign)
        {
            var fmt = new StringFormat();
            switch (textAlign)
            {
                case ContentAlignment.TopLeft:
                case ContentAlignment.TopCenter:
                case ContentAlignment.TopRight:
                    fmt.LineAlignment = StringAlignment.Near;
                    break;
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.MiddleRight:
                    fmt.LineAlignment = StringAlignment.Center;
                    break;
                case ContentAlignment.BottomLeft:
                case ContentAlignment.BottomCenter:
                case ContentAlignment.BottomRight:
                    fmt.LineAlignment = StringAlignment.Far;
                    break;
            }

            switch (textAlign)
            {
                case ContentAlignment.TopLeft:
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.BottomLeft:
                    fmt.Alignment = StringAlignment.Near; // left
                    break;
                case ContentAlignment.TopCenter:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.BottomCenter:
                    fmt.Alignment = StringAlignment.Center; // center
                    break;
                case ContentAlignment.TopRight:
                case ContentAlignment.MiddleRight:
                case ContentAlignment.BottomRight:
                    fmt.Alignment = StringAlignment.Far; // right
                    break;
            }

            return fmt;
        }

        /// <summary>
        /// Repaints at once so the outline, text colour and image switch to their disabled look.
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            Refresh();
        }

        /// <summary>
        /// Marks the press before the base handler runs; mouseDown lets OnMouseEnter restore the
        /// pressed look if the pointer leaves and returns with the left button held.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            buttonState = State.Pressed;
            mouseDown = true;
            Capture = false;
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Clears both press fields after the base handler and repaints to show the unpressed look.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            buttonState = State.None;
            mouseDown = false;
            Refresh();
        }

        /// <summary>
        /// Restores the pressed look only if the left button is down and the press began on this
        /// control.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);

            if ((MouseButtons & MouseButtons.Left) != 0)
            {
                if (mouseDown)
                {
                    buttonState = State.Pressed;
                    Refresh();
                }
            }
        }

        /// <summary>
        /// Clears the pressed look but keeps mouseDown, so coming back with the button held shows
        /// the press again.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            buttonState = State.None;
            Refresh();
        }

        /// <summary>
        /// Losing focus cancels any mouse or keyboard press and repaints.
        /// </summary>
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            buttonState = State.None;
            mouseDown = false;
            Refresh();
        }

        /// <summary>
        /// Only the plain Space key starts a keyboard press: KeyData includes modifiers, so
        /// Shift+Space does not match.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyData == Keys.Space)
            {
                buttonState = State.Pressed;
                mouseDown = true;
            }
        }

        /// <summary>
        /// Invalidates so the focus stroke is removed on the next paint.
        /// </summary>
        protected override void OnLeave(EventArgs e)
        {
            base.OnLeave(e);
            Invalidate();
        }

        /// <summary>
        /// Releasing any key clears the press, not only Space.
        /// </summary>
        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            buttonState = State.None;
            mouseDown = false;
            Refresh();
        }

        /// <summary>
        /// Returning false hides the base focus cues; DrawFocus draws the focus stroke instead.
        /// </summary>
        protected override bool ShowFocusCues
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Messages with id 0x14 are changed to id 0 before the base procedure sees them, so the
        /// base handling for that id never runs; every other message passes through unchanged.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref Message m)
        {
            //00000014
            if (0x14 == m.Msg)
            {
                m.Msg = 0;
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// Starts with all corners rounded and clears the left or right pair for SquareLeft or
        /// SquareRight; with both set, no corner is rounded.
        /// </summary>
        private Corners Corners
        {
            get
            {
                var flags = Corners.AllCorners;
                if (SquareLeft)
                {
                    flags = flags & ~(Corners.TopLeft | Corners.BottomLeft);
                }

                if (SquareRight)
                {
                    flags = flags & ~(Corners.TopRight | Corners.BottomRight);
                }

                return flags;
            }
        }

        /// <summary>
        /// Arrow buttons get the rounded arrow outline and all others a rounded rectangle with the
        /// Corners mask; the caller owns the returned path.
        /// </summary>
        private GraphicsPath GetShape(RectangleF buttonRectangle)
        {
            GraphicsPath path = null;
            if (ButtonType == ButtonType.Arrow)
            {
                path = ExtendedGraphics.RoundedArrow(buttonRectangle, CornerRadius);
            }
            else
            {
                path = ExtendedGraphics.RoundRect(buttonRectangle, CornerRadius, this.Corners);
            }

            return path;
        }

        /// <summary>
        /// Resizes before the base handler, so a Contextual button has already widened to the new
        /// text when TextChanged is raised.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            UpdateSize();
            base.OnTextChanged(e);
        }

        /// <summary>
        /// UpdateSize may set Width, which raises this again; the second pass finds the text fits
        /// and stops.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            UpdateSize();
            base.OnSizeChanged(e);
        }

        /// <summary>
        /// Only Contextual buttons resize. The single-line text width is scaled from 96 dpi to the
        /// screen's DpiX, and the button widens when that width exceeds the current width minus
        /// horizontal padding; it never shrinks. Example: 40 px of text at 144 dpi becomes 60, so
        /// with 4 px padding on each side a 60-wide button grows to 68.
        /// </summary>
        private void UpdateSize()
        {
            if (buttonType == ButtonType.Contextual)
            {
                var textSize = TextRenderer.MeasureText(Text, Font, Size, TextFormatFlags.SingleLine |
                                                                          TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                var w = textSize.Width;
                // A Graphics for the desktop window supplies the screen DPI and is disposed right
                // after.
                using (var g = Graphics.FromHwnd(IntPtr.Zero))
                {
                    w = (int)((g.DpiX / 96) * w);
                }

                if (w > Width - (Padding.Left + Padding.Right))
                {
                    Width = w + Padding.Left + Padding.Right;
                }
            }
        }
    }
}
