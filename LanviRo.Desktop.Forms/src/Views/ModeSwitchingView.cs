/*
 * Runs a fixed-size modal dialog that guides a device through a protocol switch in three visual
 * states. Show stores the requested protocol and resets to the first step.
 * ShowModeSwitchingInstructions moves to the second step, and ShowConfirmation shows the device
 * with a title that depends on its reported protocol. Those two methods marshal themselves onto
 * the UI thread, so other threads can call them. currentProtocol is the shared state that picks
 * texts and images. The done button raises Cancel and the help link raises VisitHelp.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Solbenex.Components.Common;
using LanviRo.Desktop.Controls;
using LanviRo.Desktop.Forms.Properties;
using LanviRo.Desktop.Interfaces;
using LanviRo.Model.Interfaces;

namespace LanviRo.Desktop.Views
{
    [Serializable]
    public class UnknownViewModeException : Exception
    {
        public UnknownViewModeException()
        { }
    }

    public sealed partial class ModeSwitchingView : DTDialogBase, IModeSwitchingView
    {
        /// <summary>
        /// Set by Show and read by InitView and ShowModeSwitchingInstructions to choose texts and
        /// images. ShowConfirmation compares the device against it and then replaces it.
        /// </summary>
        private ApplicationProtocol currentProtocol;

        public ModeSwitchingView()
        {
            InitializeComponent();
            SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer,
                     true);
            DoubleBuffered = true;
            // Both panels share one handler, so each gets a thin divider along its bottom edge
            // after its normal painting.
            pnlTop.Paint += OnPaintDrawDivider;
            pnlImage.Paint += OnPaintDrawDivider;
            btnDone.Text = Resources.ModeSwitchDone;
            AllowResize = false;
            CanMinimize = false;
        }

        private static readonly Color dividerColor = Color.FromArgb(64, 64, 64);
        private static void OnPaintDrawDivider(object sender, PaintEventArgs e)
        {
            var control = sender as Control;
            using (var divider = new Pen(dividerColor, 1f))
            {
                // The last visible pixel row and column are at Height - 1 and Width - 1. A 500x60
                // panel gets a line from (0,59) to (499,59).
                e.Graphics.DrawLine(divider, 0, control.Height - 1, control.Width - 1, control.Height - 1);
            }
        }

        #region IModeSwitchingView interface
        public string DialogTitle
        {
            get { return lblTitle.Text; }
            set { lblTitle.Text = value; }
        }

        /// <summary>
        /// Starting each event with an empty delegate lets the handlers raise it without a null
        /// check when nothing has subscribed.
        /// </summary>
        public event EventHandler Cancel = delegate { };

        public event EventHandler VisitHelp = delegate { };

        public event EventHandler Done = delegate { };

        public void Show(ApplicationProtocol protocol)
        {
            // This must be assigned before InitView, which picks the second-step text from it.
            currentProtocol = protocol;
            InitView();

            // Shows view modally
            ShowModal();
        }

        // Initialize the view
        private void InitView()
        {
            // Starts in the step state: the done button and the confirmation table are hidden and
            // the steps are shown.
            EnableConfirmation(false);
            pnlImage.BackgroundImage = Resources.ModeSwitching_Disconnect;
            lblTitle.Text = Resources.ModeSwitchTitle;
            lblFirstInstruction.Text = Resources.ModeSwitchFirstStep;
            lblSecondInstruction.Text = currentProtocol.Equals(ApplicationProtocol.MTP) ? Resources.ModeSwitchSecondStepMTP : Resources.ModeSwitchSecondStepMSC;
            // The second step stays greyed out until ShowModeSwitchingInstructions enables it and
            // greys out the first.
            pnlSecondStep.Enabled = false;
            lblSecondInstruction.Enabled = false;
        }

        public void ShowModeSwitchingInstructions()
        {
            if(InvokeRequired)
            {
                // BeginInvoke queues the same call on the UI thread and returns at once, so the
                // caller does not wait for the update.
                BeginInvoke(new ShowModeSwitchingHandler(ShowModeSwitchingInstructions));
                return;
            }
            lblTitle.Text = Resources.ModeSwitchTitle;
            pnlSecondStep.Enabled = true;
            pnlFirstStep.Enabled = false;
            lblSecondInstruction.Enabled = true;
            lblFirstInstruction.Enabled = false;
            pnlImage.BackgroundImage = currentProtocol.Equals(ApplicationProtocol.MTP) ? Resources.ModeSwitching_EnableMTP : Resources.ModeSwitching_EnableMassStorage;
            EnableConfirmation(false);
        }

        private delegate void ShowModeSwitchingHandler();
        private delegate void ShowConfirmationHandler(IDevice device);

        public void ShowConfirmation(IDevice device)
        {
            if(InvokeRequired)
            {
                BeginInvoke(new ShowConfirmationHandler(ShowConfirmation), device);
                return;
            }

            // A protocol that differs from currentProtocol selects a completed title, and an equal
            // one selects a still title. For example, if Show was given MTP and the device reports
            // MTP, the still branch runs.
            if(currentProtocol != device.Application)
            {
                lblTitle.Text = device.Application.Equals(ApplicationProtocol.MTP) ? Resources.ModeSwitchTitleCompletedMSC : Resources.ModeSwitchTitleCompletedMTP;
            }
            else
            {
                lblTitle.Text = device.Application.Equals(ApplicationProtocol.MTP) ? Resources.ModeSwitchTitleStillMSC : Resources.ModeSwitchTitleStillMTP;
            }
            // Stored so that a later confirmation compares against the latest reported protocol.
            currentProtocol = device.Application;
            imgDevice.Image = device.GetMediumIcon();
            lblDeviceName.Text = device.Name;
            EnableConfirmation(true);
        }

        private void EnableConfirmation(bool enable)
        {
            btnDone.Visible = enable;
            if(enable)
            {
                // Clears the step picture so only the confirmation table shows in that area.
                pnlImage.BackgroundImage = null;
            }
            pnlSteps.Visible = !enable;
            pnlConfirmation.Visible = enable;
        }
         #endregion
        
        // Called when clicked close
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Wired to the done button, which the designer also makes the accept and cancel
            // button. Enter and Esc therefore raise Cancel too.
            Cancel(this, EventArgs.Empty);
        }

        // Called when clicked help
        private void lnkHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            VisitHelp(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
