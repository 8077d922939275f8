using System.Windows.Forms;
using Solbenex.Components.Common;

namespace LanviRo.Desktop.Controls
{
    /// <summary>
    /// The progress strip of a device sync. While the sync engine is still working out what to
    /// copy, the strip spins its progress wheel; once the copying reports progress, the bar takes
    /// over.
    /// </summary>
    public class SyncProgressView : ProgressView, ISyncProgressView
    {
        private delegate void ShowAnalysisProgressDelegate(AnalysisPhase analysisPhase, string otherProgressMessage);

        /// <summary>
        /// Shows the wheel; from the join phase on, the message names what is being compared.
        /// </summary>
        public void ShowAnalysisProgress(AnalysisPhase analysisPhase, string otherProgressMessage)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new ShowAnalysisProgressDelegate(ShowAnalysisProgress), analysisPhase, otherProgressMessage);
                return;
            }

            if (analysisPhase == AnalysisPhase.JoinAnalysis && !string.IsNullOrEmpty(otherProgressMessage))
                SetProgressMessages(new[] { otherProgressMessage });
            ProgressWheel.ShowProgressWheel(progressWheel);
        }
    }
}
