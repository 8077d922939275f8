/*
 * Declares a cancelable sync command. It raises the sync engine's progress, phase,
 * playlist-conflict and per-item task-started events, takes its target device through a settable
 * property, and exposes the engine result with audio, video and image totals.
 */
using System;

using LanviRo.Infrastructure;
using LanviRo.Model.Interfaces;
using Solbenex.Repository;
using Solbenex.SyncEngine;

namespace LanviRo.Model.Implementation
{
    public interface IExecuteSyncCommand : ICancelableCommand
    {
        event EventHandler<SyncProgressEventArgs> Progress;

        event EventHandler<Solbenex.SyncEngine.Synchronizer.SyncPhaseEventArgs> PhaseStarted;

        event EventHandler<Solbenex.SyncEngine.Synchronizer.ResolveConflictsEventArgs> ResolvePlaylistConflict;

        event Solbenex.SyncEngine.Synchronizer.TaskStartedHandler<IMedia> MediaTaskStarted;

        event Solbenex.SyncEngine.Synchronizer.TaskStartedHandler<IPlaylist> PlaylistTaskStarted;

        /// <summary>
        /// Podcast task starts are reported with the playlist handler type, so handlers receive
        /// IPlaylist items.
        /// </summary>
        event Solbenex.SyncEngine.Synchronizer.TaskStartedHandler<IPlaylist> PodcastTaskStarted;

        /// <summary>
        /// The only settable member, so callers set the device on the command itself.
        /// </summary>
        IDevice Device { get; set; }

        SyncResult EngineResult { get; }

        int TotalAudio { get; }

        int TotalVideo { get; }

        int TotalImages { get; }
    }
}
