// Stand-in for Infragistics.Win.UltraWinEditors.UltraCheckEditor (NetAdvantage WinForms): a check box
// styled through an Appearance. It is a WinForms CheckBox, so Checked, Text and CheckedChanged are its.
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinEditors
{
    public class UltraCheckEditor : CheckBox
    {
        private Appearance appearance;

        /// <summary>
        /// Colours, bold font and text alignment of the check box.
        /// </summary>
        public new Appearance Appearance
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

        private void ApplyAppearance()
        {
            if (appearance == null)
            {
                return;
            }
            AppearanceLink.ApplyTo(this, appearance, true);
            TextAlign = AppearanceLink.Align(TextAlign, appearance.TextHAlign);
        }
    }
}
