using LanviRo.Infrastructure;

namespace LanviRo.Desktop.Command
{
    /// <summary>
    /// Asks the update service whether a newer version exists; the properties hold the answer
    /// once the command has completed.
    /// </summary>
    public interface ICheckForUpdateCommand : ICancelableCommand
    {
        bool UpdateAvailable { get; }

        bool MandatoryUpgrade { get; }

        string UpdateVersion { get; }

        string UpgraderURL { get; }

        string ReleaseNotesURL { get; }

        /// <summary>
        /// True when the service gave no usable answer, as opposed to answering "no update".
        /// </summary>
        bool NoResponseOrError { get; }
    }
}
