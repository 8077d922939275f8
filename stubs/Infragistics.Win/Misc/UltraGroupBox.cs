// Stand-in for Infragistics.Win.Misc.UltraGroupBox with its GroupBoxBorderStyle and GroupBoxViewStyle
// (NetAdvantage WinForms): a group box styled through appearances. It is a WinForms GroupBox; the
// styles are kept as set.
using System.ComponentModel;
using System.Windows.Forms;

namespace Infragistics.Win.Misc
{
    /// <summary>
    /// Border around a group box; the designers set plain numbers, kept as given.
    /// </summary>
    public enum GroupBoxBorderStyle
    {
        Default = 0
    }

    /// <summary>
    /// Overall look of a group box; the designers set plain numbers, kept as given.
    /// </summary>
    public enum GroupBoxViewStyle
    {
        Default = 0
    }

    public class UltraGroupBox : GroupBox, ISupportInitialize
    {
        private Appearance appearance;
        private Appearance contentAreaAppearance;

        public UltraGroupBox()
        {
            UseAppStyling = true;
        }

        /// <summary>
        /// Colours and font of the group box.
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

        /// <summary>
        /// Look of the area inside the border; kept as set.
        /// </summary>
        public Appearance ContentAreaAppearance
        {
            get
            {
                if (contentAreaAppearance == null)
                {
                    contentAreaAppearance = new Appearance();
                }
                return contentAreaAppearance;
            }
            set { contentAreaAppearance = value; }
        }

        public GroupBoxBorderStyle BorderStyle { get; set; }

        public UIElementBorderStyle HeaderBorderStyle { get; set; }

        public GroupBoxViewStyle ViewStyle { get; set; }

        public bool UseAppStyling { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }
}
