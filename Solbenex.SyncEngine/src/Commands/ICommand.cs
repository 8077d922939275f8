/*
 * A command runs with a progress callback and exposes its media id, source and target media.
 */
using Solbenex.Repository;
using Solbenex.Components.Common;

namespace Solbenex.SyncEngine.Commands
{
    interface ICommand {
        void Execute(ProgressDelegate progress);
        string MediaId { get; }
        IMedia SourceMedia { get; }
        IMedia TargetMedia { get; }
    }
}
