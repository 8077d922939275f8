using System;
using LanviRo.Desktop.Interfaces;
using LanviRo.Infrastructure;

namespace LanviRo.Desktop.Command
{
    /// <summary>
    /// A cancelable command that the AsyncExecutor runs in the background while a progress view
    /// shows what it reports.
    /// </summary>
    public interface ICancelableAsyncCommand : ICancelableCommand, IOperationFormatStrings
    {
        /// <summary>
        /// Returns the command's own progress view, or null for the executor's standard one. It is
        /// called before the command runs.
        /// </summary>
        IAsyncExecutorProgressView CreateAsyncExecutorProgressView();

        event EventHandler<AsyncProgressEventArgs> AsyncProgress;
    }
}
