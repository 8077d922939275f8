// Stand-in for Infragistics.Win.UltraWinStatusBar.UltraStatusBar (NetAdvantage WinForms): the status
// bar at the bottom of a form. It is a WinForms StatusStrip.
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinStatusBar
{
    public class UltraStatusBar : StatusStrip
    {
        private Appearance appearance;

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
                appearance = AppearanceLink.Swap(appearance, value, (s, e) => AppearanceLink.ApplyTo(this, appearance, false));
                AppearanceLink.ApplyTo(this, appearance, false);
            }
        }

        /// <summary>
        /// Whether the sizing grip shows at the right end; False hides it.
        /// </summary>
        public DefaultableBoolean SizeGripVisible
        {
            get { return SizingGrip ? DefaultableBoolean.True : DefaultableBoolean.False; }
            set { SizingGrip = value != DefaultableBoolean.False; }
        }

        public DefaultableBoolean UseOsThemes { get; set; }
    }
}
