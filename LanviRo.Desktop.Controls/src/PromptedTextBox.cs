using System;
using System.ComponentModel;
using System.Drawing;
using System.Security.Permissions;
using System.Windows.Forms;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// Text box that shows a grey prompt ("Search", "Add a description") while it is empty and
    /// has no focus, and that can select its whole text when it gets the focus.
    /// </summary>
    public class PromptedTextBox : TextBox
    {
        private const int WM_PAINT = 0x000F;

        private string promptText = string.Empty;

        public PromptedTextBox()
        {
            PromptForeColor = SystemColors.GrayText;
        }

        [Category("Appearance")]
        public string PromptText
        {
            get { return promptText; }
            set
            {
                promptText = value ?? string.Empty;
                Invalidate();
            }
        }

        [Category("Appearance")]
        public Font PromptFont { get; set; }

        [Category("Appearance")]
        public Color PromptForeColor { get; set; }

        /// <summary>
        /// Selects the whole text when the box gets the focus.
        /// </summary>
        [Category("Behavior")]
        public bool FocusSelect { get; set; }

        /// <summary>
        /// Whether the prompt is showing: the box is empty and has no focus.
        /// </summary>
        private bool IsPromptShown
        {
            get { return TextLength == 0 && !Focused && promptText.Length > 0; }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            if (FocusSelect)
                SelectAll();
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == WM_PAINT && IsPromptShown)
            {
                using (Graphics graphics = CreateGraphics())
                {
                    DrawPrompt(graphics);
                }
            }
        }

        private void DrawPrompt(Graphics graphics)
        {
            Rectangle bounds = ClientRectangle;
            bounds.Inflate(-1, 0);
            TextFormatFlags flags = TextFormatFlags.NoPadding | TextFormatFlags.EndEllipsis |
                                    (Multiline ? TextFormatFlags.WordBreak : TextFormatFlags.SingleLine);
            if (TextAlign == HorizontalAlignment.Right)
                flags |= TextFormatFlags.Right;
            else if (TextAlign == HorizontalAlignment.Center)
                flags |= TextFormatFlags.HorizontalCenter;
            TextRenderer.DrawText(graphics, promptText, PromptFont ?? Font, bounds, PromptForeColor, BackColor, flags);
        }
    }
}
