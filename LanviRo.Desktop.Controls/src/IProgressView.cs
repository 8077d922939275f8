/*
 * Declares a progress view with progress messages set and read as string arrays, a Minimum to
 * Maximum range, a completion flag with its message, start, update and hide calls taking int
 * progress where needed, and a Cancel event.
 */
namespace LanviRo.Desktop.Controls
{
    using System;

    public interface IProgressView
    {
        string ProgressCompletedMessage { get; set; }
        event EventHandler Cancel;

        void SetProgressMessages(string[] progrssMessages);
        string[] GetProgressMessages();
        int Minimum { get; set; }
        int Maximum { get; set; }
        bool Completed { get; set; }

        void HideControl();
        void Start(int progress);

        void UpdateProgress(int progress);
    }
}
