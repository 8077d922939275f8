/*
 * Extends IProgressView with a call that reports an AnalysisPhase together with another progress
 * message.
 */
namespace LanviRo.Desktop.Controls
{
    using Solbenex.Components.Common;

    public interface ISyncProgressView : IProgressView
    {
        void ShowAnalysisProgress(AnalysisPhase analysisPhase, string otherProgressMessage);
    }
}
