// Stand-in for Infragistics.Win.UltraWinEditors.UltraPictureBox (NetAdvantage WinForms): a picture box
// that scales its image as ScaleImage and MaintainAspectRatio ask. It is a WinForms PictureBox.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinEditors
{
    public class UltraPictureBox : PictureBox
    {
        private object image;
        private ScaleImage scaleImage;
        private bool maintainAspectRatio = true;
        private Appearance appearance;
        private UIElementBorderStyle borderStyle;

        public UltraPictureBox()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            UseAppStyling = true;
            UpdateSizeMode();
        }

        /// <summary>
        /// The picture: an Image or an Icon.
        /// </summary>
        public new object Image
        {
            get { return image; }
            set
            {
                image = value;
                base.Image = Appearance.AsImage(value);
                UpdateSizeMode();
            }
        }

        /// <summary>
        /// Never shows the image at its size, centred; OnlyWhenNeeded shrinks an image larger than
        /// the box; Always fits it to the box.
        /// </summary>
        public ScaleImage ScaleImage
        {
            get { return scaleImage; }
            set
            {
                scaleImage = value;
                UpdateSizeMode();
            }
        }

        /// <summary>
        /// Whether scaling keeps the image's proportions.
        /// </summary>
        public bool MaintainAspectRatio
        {
            get { return maintainAspectRatio; }
            set
            {
                maintainAspectRatio = value;
                UpdateSizeMode();
            }
        }

        /// <summary>
        /// Colours of the box.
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
                appearance = AppearanceLink.Swap(appearance, value, (s, e) => AppearanceLink.ApplyTo(this, appearance, true));
                AppearanceLink.ApplyTo(this, appearance, true);
            }
        }

        public new UIElementBorderStyle BorderStyle
        {
            get { return borderStyle; }
            set
            {
                borderStyle = value;
                base.BorderStyle = value == UIElementBorderStyle.Solid
                    ? System.Windows.Forms.BorderStyle.FixedSingle
                    : System.Windows.Forms.BorderStyle.None;
            }
        }

        /// <summary>
        /// Colour of the shadow under the border; kept as set.
        /// </summary>
        public Color BorderShadowColor { get; set; }

        public bool UseAppStyling { get; set; }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateSizeMode();
        }

        private void UpdateSizeMode()
        {
            Image shown = base.Image;
            bool scale;
            switch (scaleImage)
            {
                case ScaleImage.Always:
                    scale = true;
                    break;
                case ScaleImage.Never:
                    scale = false;
                    break;
                default:
                    scale = shown != null && (shown.Width > ClientSize.Width || shown.Height > ClientSize.Height);
                    break;
            }
            PictureBoxSizeMode mode = !scale
                ? PictureBoxSizeMode.CenterImage
                : maintainAspectRatio ? PictureBoxSizeMode.Zoom : PictureBoxSizeMode.StretchImage;
            if (SizeMode != mode)
            {
                SizeMode = mode;
            }
        }
    }
}
