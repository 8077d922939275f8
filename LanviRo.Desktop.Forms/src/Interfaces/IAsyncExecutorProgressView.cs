using System;

namespace LanviRo.Desktop.Interfaces
{
    /// <summary>
    /// The window that shows the progress of a command the AsyncExecutor runs and lets the user
    /// cancel it.
    /// </summary>
    public interface IAsyncExecutorProgressView
    {
        void Show();

        void Close();

        void SetProgressText(string text);

        event EventHandler Cancel;
    }
}
