// Stand-in for Infragistics.Win.Misc.UltraLabel (NetAdvantage WinForms): a label styled through an
// Appearance, with an optional outer border. It is a WinForms Label.
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.Misc
{
    public class UltraLabel : Label
    {
        private Appearance appearance;
        private UIElementBorderStyle borderStyleOuter;
        private bool wrapText = true;

        public UltraLabel()
        {
            UseAppStyling = true;
        }

        /// <summary>
        /// Colours, bold font, text alignment and image of the label.
        /// </summary>
        public Appearance Appearance
        {
            get
            {
                if (appearance == null)
                {
                    Appearance = new Appearance();
                }
                return appearance;
            }
            set
            {
                appearance = AppearanceLink.Swap(appearance, value, (s, e) => ApplyAppearance());
                ApplyAppearance();
            }
        }

        /// <summary>
        /// A Solid border is drawn around the label in the appearance's border colour.
        /// </summary>
        public UIElementBorderStyle BorderStyleOuter
        {
            get { return borderStyleOuter; }
            set
            {
                borderStyleOuter = value;
                Invalidate();
            }
        }

        /// <summary>
        /// When false, text that does not fit ends in an ellipsis rather than wrapping.
        /// </summary>
        public bool WrapText
        {
            get { return wrapText; }
            set
            {
                wrapText = value;
                AutoEllipsis = !value;
            }
        }

        public bool UseAppStyling { get; set; }

        public DefaultableBoolean UseOsThemes { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (borderStyleOuter == UIElementBorderStyle.Solid)
            {
                Color color = appearance != null && !appearance.BorderColor.IsEmpty ? appearance.BorderColor : ForeColor;
                using (var pen = new Pen(color))
                {
                    e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
                }
            }
        }

        private void ApplyAppearance()
        {
            if (appearance == null)
            {
                return;
            }
            AppearanceLink.ApplyTo(this, appearance, true);
            TextAlign = AppearanceLink.Align(TextAlign, appearance.TextHAlign);
            Image image = appearance.GetImage();
            if (image != null)
            {
                Image = image;
            }
            Invalidate();
        }
    }
}
