// Stand-in for Infragistics.Win.AppearanceBase, Appearance and FontData (NetAdvantage WinForms): a bag
// of colours, image, alignment and font settings that the controls of this library apply to the
// WinForms controls they sit on. Changing a value tells the controls using it to apply it again.
using System;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace Infragistics.Win
{
    public abstract class AppearanceBase
    {
        /// <summary>
        /// Raised whenever a setting changes, so the controls using this appearance refresh.
        /// </summary>
        internal event EventHandler Changed;

        /// <summary>
        /// Counts the changes, so values worked out from the settings know when to be redone.
        /// </summary>
        internal int Version { get; private set; }

        protected void OnChanged()
        {
            Version++;
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class Appearance : AppearanceBase
    {
        private Color backColor = Color.Empty;
        private Color backColor2 = Color.Empty;
        private Color backColorDisabled = Color.Empty;
        private Color foreColor = Color.Empty;
        private Color borderColor = Color.Empty;
        private GradientStyle backGradientStyle;
        private BackHatchStyle backHatchStyle;
        private object image;
        private HAlign imageHAlign;
        private VAlign imageVAlign;
        private HAlign textHAlign;
        private ImageBackgroundStretchMargins imageBackgroundStretchMargins;
        private FontData fontData;
        private Font resolvedFrom;
        private Font resolvedFont;
        private int resolvedVersion;

        public Color BackColor
        {
            get { return backColor; }
            set { backColor = value; OnChanged(); }
        }

        public Color BackColor2
        {
            get { return backColor2; }
            set { backColor2 = value; OnChanged(); }
        }

        public Color BackColorDisabled
        {
            get { return backColorDisabled; }
            set { backColorDisabled = value; OnChanged(); }
        }

        public Color ForeColor
        {
            get { return foreColor; }
            set { foreColor = value; OnChanged(); }
        }

        public Color BorderColor
        {
            get { return borderColor; }
            set { borderColor = value; OnChanged(); }
        }

        public GradientStyle BackGradientStyle
        {
            get { return backGradientStyle; }
            set { backGradientStyle = value; OnChanged(); }
        }

        public BackHatchStyle BackHatchStyle
        {
            get { return backHatchStyle; }
            set { backHatchStyle = value; OnChanged(); }
        }

        /// <summary>
        /// An Image or Icon; other values are kept but not shown.
        /// </summary>
        public object Image
        {
            get { return image; }
            set { image = value; OnChanged(); }
        }

        public HAlign ImageHAlign
        {
            get { return imageHAlign; }
            set { imageHAlign = value; OnChanged(); }
        }

        public VAlign ImageVAlign
        {
            get { return imageVAlign; }
            set { imageVAlign = value; OnChanged(); }
        }

        public ImageBackgroundStretchMargins ImageBackgroundStretchMargins
        {
            get { return imageBackgroundStretchMargins; }
            set { imageBackgroundStretchMargins = value; OnChanged(); }
        }

        internal HAlign TextHAlign
        {
            get { return textHAlign; }
        }

        /// <summary>
        /// Horizontal text alignment as text ("Left", "Center", "Right"), as the form designers
        /// write it.
        /// </summary>
        public string TextHAlignAsString
        {
            get { return textHAlign.ToString(); }
            set { textHAlign = (HAlign)Enum.Parse(typeof(HAlign), value, true); OnChanged(); }
        }

        public FontData FontData
        {
            get
            {
                if (fontData == null)
                {
                    fontData = new FontData(OnChanged);
                }
                return fontData;
            }
        }

        /// <summary>
        /// The designer's note of which sub-objects came from resources; kept as given.
        /// </summary>
        public string ForceApplyResources { get; set; }

        /// <summary>
        /// The image as an Image, or null when none is set or it is of another kind.
        /// </summary>
        internal Image GetImage()
        {
            return AsImage(image);
        }

        /// <summary>
        /// Icons converted once, so showing an icon again gives the same image.
        /// </summary>
        private static readonly ConditionalWeakTable<Icon, Image> IconImages = new ConditionalWeakTable<Icon, Image>();

        internal static Image AsImage(object value)
        {
            var img = value as Image;
            if (img != null)
            {
                return img;
            }
            var icon = value as Icon;
            return icon != null ? IconImages.GetValue(icon, i => i.ToBitmap()) : null;
        }

        /// <summary>
        /// The font to show: the given font made bold as FontData asks,
        /// with its name and size when those are set.
        /// </summary>
        internal Font ResolveFont(Font baseFont)
        {
            if (fontData == null || baseFont == null || fontData.IsEmpty)
            {
                return baseFont;
            }
            if (resolvedFont != null && resolvedFrom == baseFont && resolvedVersion == Version)
            {
                return resolvedFont;
            }
            FontStyle style = baseFont.Style;
            if (fontData.Bold == DefaultableBoolean.True)
            {
                style |= FontStyle.Bold;
            }
            else if (fontData.Bold == DefaultableBoolean.False)
            {
                style &= ~FontStyle.Bold;
            }
            string name = string.IsNullOrEmpty(fontData.Name) ? baseFont.FontFamily.Name : fontData.Name;
            float size = fontData.SizeInPoints > 0 ? fontData.SizeInPoints : baseFont.SizeInPoints;
            resolvedFrom = baseFont;
            resolvedVersion = Version;
            resolvedFont = style == baseFont.Style && name == baseFont.FontFamily.Name && size == baseFont.SizeInPoints
                ? baseFont
                : new Font(name, size, style, GraphicsUnit.Point);
            return resolvedFont;
        }
    }

    /// <summary>
    /// Font settings of an appearance; each one left unset keeps the control's font. The forms
    /// set BoldAsString, and apply the rest (name, size) from their resources.
    /// </summary>
    public class FontData
    {
        private readonly Action changed;
        private DefaultableBoolean bold;
        private string name;
        private float sizeInPoints;

        internal FontData(Action changed)
        {
            this.changed = changed;
        }

        internal DefaultableBoolean Bold
        {
            get { return bold; }
        }

        /// <summary>
        /// Bold as text ("True", "False", "Default"), as form designers and resources write it.
        /// </summary>
        public string BoldAsString
        {
            get { return bold.ToString(); }
            set { bold = (DefaultableBoolean)Enum.Parse(typeof(DefaultableBoolean), value, true); changed(); }
        }

        /// <summary>
        /// Font family name; null or empty keeps the control's.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; changed(); }
        }

        /// <summary>
        /// Font size; zero keeps the control's.
        /// </summary>
        public float SizeInPoints
        {
            get { return sizeInPoints; }
            set { sizeInPoints = value; changed(); }
        }

        internal bool IsEmpty
        {
            get { return bold == DefaultableBoolean.Default && string.IsNullOrEmpty(name) && sizeInPoints <= 0; }
        }
    }
}
