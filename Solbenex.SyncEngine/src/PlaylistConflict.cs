using System;
using Solbenex.Repository;
using Solbenex.Components.Common;
using System.Collections.Generic;

namespace Solbenex.SyncEngine
{
    /// <summary>
    /// This class represents a conflict between changes on the desktop and changes on the device.
    /// </summary>
    public class PlaylistConflict : Conflict
    {
        /// <summary>
        /// The playlist in its desktop version.
        /// </summary>
        public IPlaylist DesktopPlaylist { get; private set; }
        /// <summary>
        /// The playlist in its device version.
        /// </summary>
        public IPlaylist DevicePlaylist { get; private set; }
        /// <summary>
        /// The resolution of this conflict.
        /// </summary>
        public ConflictResolution Resolution { get; private set;}

        /// <summary>
        /// Create a new playlist conflict.
        /// </summary>
        /// <param name="plan">The synchronization plan for which we structurally determined the conflict.</param>
        /// <param name="desktopChange">The change to the playlist in the desktop database.</param>
        /// <param name="deviceChange">The change to the playlist in the device database.</param>
        public PlaylistConflict(SyncPlan plan, PlaylistChange desktopChange, PlaylistChange deviceChange) : base(plan, desktopChange, deviceChange)
        {
            DesktopPlaylist = desktopChange.Playlist;
            DevicePlaylist = deviceChange.Playlist;
            // Every conflict starts unresolved; only the three Resolve methods change this.
            Resolution = ConflictResolution.NotResolved;
        }
        
        /// <summary>
        /// Resolve this conflict by considering only <see cref="Conflict.DesktopChange"/> and disregarding <see cref="Conflict.DeviceChange"/>.
        /// </summary>
        public override void ResolveUsingDesktopChange()
        {
            // The device change is what gets dropped, so the switch is on the device change type
            // and edits the desktop plan, which holds the changes coming from the device.
            Resolution = ConflictResolution.UseDesktopChange;
            switch (DeviceChange.Type)
            { 
                case ChangeType.Modified:
                    // Find returns an index, and a negative index means no modification targets
                    // this playlist, in which case nothing is removed.
                    int index = Plan.DesktopPlan.PlaylistChanges.Modifications.Find(m => m.TargetId == DesktopChange.ElementId);
                    if (index >= 0)
                    {
                        Plan.DesktopPlan.PlaylistChanges.Modifications.RemoveAt(index);
                    }
                    break;
                case ChangeType.Deleted:
                    // Removing an id that is not in the list leaves the list unchanged. The
                    // per-type counters are not touched by this overload.
                    Plan.DesktopPlan.PlaylistChanges.Deletions.Remove(DesktopChange.ElementId);
                    break;
            }
        }

        /// <summary>
        /// Resolve this conflict by considering only <see cref="Conflict.DeviceChange"/> and disregarding <see cref="Conflict.DesktopChange"/>.
        /// </summary>
        public override void ResolveUsingDeviceChange()
        {
            // Mirror of ResolveUsingDesktopChange: drops the desktop change from the device plan,
            // keyed on the desktop change type.
            Resolution = ConflictResolution.UseDeviceChange;
            switch (DesktopChange.Type)
            {
                case ChangeType.Modified:
                    int index = Plan.DevicePlan.PlaylistChanges.Modifications.Find(m => m.TargetId == DeviceChange.ElementId);
                    if (index >= 0)
                    {
                        Plan.DevicePlan.PlaylistChanges.Modifications.RemoveAt(index);
                    }
                    break;
                case ChangeType.Deleted:
                    Plan.DevicePlan.PlaylistChanges.Deletions.Remove(DeviceChange.ElementId);
                    break;
            }
        }

        /// <summary>
        /// Resolve this conflict by disregarding both <see cref="Conflict.DesktopChange"/> and <see cref="Conflict.DeviceChange"/>
        /// regarding this playlist.
        /// </summary>
        public override void DisregardChanges()
        {
            // Both resolve calls overwrite Resolution, so it is set to SkipConflict again after
            // them below. Until then the value seen is UseDeviceChange.
            Resolution = ConflictResolution.SkipConflict;
            // Calling both removes the change from each side's plan, so neither change is applied.
            ResolveUsingDesktopChange();
            ResolveUsingDeviceChange();
            Resolution = ConflictResolution.SkipConflict;

            // The playlist is listed in Skips so it stays out of the storage delta calculation for
            // the device.
            Plan.DevicePlan.PlaylistChanges.Skips.Add(DesktopChange.ElementId);
        }
    }
}
