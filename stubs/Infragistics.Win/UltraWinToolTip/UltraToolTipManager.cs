// Stand-in for Infragistics.Win.UltraWinToolTip.UltraToolTipManager (NetAdvantage WinForms): shows
// tool tips for the controls of a containing control. It hands the work to a WinForms ToolTip.
using System.ComponentModel;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinToolTip
{
    public class UltraToolTipManager : Component
    {
        private readonly ToolTip toolTip;

        public UltraToolTipManager(IContainer container)
        {
            if (container != null)
            {
                toolTip = new ToolTip(container);
                container.Add(this);
            }
            else
            {
                toolTip = new ToolTip();
            }
            UseAppStyling = true;
        }

        /// <summary>
        /// Whether tips are shown.
        /// </summary>
        public bool Enabled
        {
            get { return toolTip.Active; }
            set { toolTip.Active = value; }
        }

        /// <summary>
        /// Milliseconds the mouse rests before a tip shows.
        /// </summary>
        public int InitialDelay
        {
            get { return toolTip.InitialDelay; }
            set { toolTip.InitialDelay = value; }
        }

        /// <summary>
        /// The control whose child controls get the tips.
        /// </summary>
        public ContainerControl ContainingControl { get; set; }

        /// <summary>
        /// Look of tip titles; kept as set.
        /// </summary>
        public Appearance ToolTipTitleAppearance { get; set; }

        public bool UseAppStyling { get; set; }

        /// <summary>
        /// Hides the tip now showing, if any.
        /// </summary>
        public void HideToolTip()
        {
            if (ContainingControl != null)
            {
                toolTip.Hide(ContainingControl);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                toolTip.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
