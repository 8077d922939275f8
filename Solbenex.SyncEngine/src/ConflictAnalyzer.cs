using System.Collections.Generic;
using System;
using Solbenex.Repository;
using Solbenex.Components.Common;
using System.Globalization;

namespace Solbenex.SyncEngine
{
    /// <summary>
    /// This class structurally compares a desktop change set with a device change set to identify conflicts and
    /// enable the user to resolve them.
    /// </summary>
    public class ConflictAnalyzer
    {
        private SyncPlan plan;
        private IMediaRepository deviceRepository;
        private IMediaRepository desktopRepository;

        /// <summary>
        /// Public and changed in place: AutoResolve removes entries, and what is left is the set of
        /// conflicts the caller has to resolve.
        /// </summary>
        public readonly IList<PlaylistConflict> Conflicts = new List<PlaylistConflict>();

        public ConflictAnalyzer(SyncPlan plan, IMediaRepository deviceRepository, IMediaRepository desktopRepository)
        {
            this.plan = plan;
            this.deviceRepository = deviceRepository;
            this.desktopRepository = desktopRepository;

            // Conflicts are calculated and then auto-resolved while the object is built, so a new
            // analyzer already reflects the automatic decisions.
            CalculateConflicts();
            if (!IsConflictFree)
            {
                AutoResolve();
            }
        }

        /// <summary>
        /// Conflicts whose desktop id starts with "wmp", in any case, are decided for the desktop
        /// and dropped from the list. They are gathered first and removed afterward, because
        /// removing while the foreach runs would throw.
        /// </summary>
        void AutoResolve()
        {
            List<PlaylistConflict> resolved = new List<PlaylistConflict>();
            foreach (PlaylistConflict pc in Conflicts)
            {
                if (pc.DesktopChange.ElementId.StartsWith("wmp", true, CultureInfo.InvariantCulture))
                {
                    // Decide for the desktop and remember resolution.
                    resolved.Add(pc);
                    pc.ResolveUsingDesktopChange();
                }
            }
            foreach (var pc in resolved)
            {
                Conflicts.Remove(pc);
            }
        }

        public bool IsConflictFree
        {
            get { return Conflicts.Count == 0; }
        }

        /// <summary>
        /// Structurally compare a desktop change set with a device change set and calculate all conflicts that are
        /// not immediately resolvable.
        /// </summary>
        private void CalculateConflicts()
        {
            var deviceChanges = plan.DevicePlan.PlaylistChanges;
            var desktopChanges = plan.DesktopPlan.PlaylistChanges;

            // Collect the ids of all playlists modified on the device.
            List<string> propertyKeys = new List<string>();

            foreach (var m in deviceChanges.Modifications)
            {
                propertyKeys.Add(m.SourceId);
            }

            // BinarySearch below only works on sorted lists, so every lookup list is sorted with
            // the default string comparer before use.
            propertyKeys.Sort();

            // The deletions are copied before sorting, so the plan's own lists keep their order.
            var deviceChangedSet = new List<string>(deviceChanges.Deletions);
            deviceChangedSet.Sort();

            // Collect all desktop-originating deletions of playlists
            var desktopChangeSet = new List<string>(desktopChanges.Deletions);
            desktopChangeSet.Sort();

            // Desktop plan modifications come from the device: SourceId is the device playlist id
            // and TargetId is the desktop one.
            foreach (var m in desktopChanges.Modifications)
            {
                var desktopPlaylistId = m.TargetId;
                var devicePlaylistId = m.SourceId;

                // Discover a metadata-affecting playlist-existence conflict
                // What did the desktop and device databases do with a given playlist at the same time?
                if (0 <= propertyKeys.BinarySearch(desktopPlaylistId))
                {
                    // Was the properties of the playlist changed on the device?
                    AddConflict(DesktopPlaylistModified(desktopPlaylistId), DevicePlaylistModified(devicePlaylistId));
                }
                // Discover a deletion-affecting playlist-existence conflict
                else if (0 <= deviceChangedSet.BinarySearch(devicePlaylistId))
                {
                    // A playlist modified on the device whose id is in the device plan's deletions
                    // means it was deleted on the desktop. The if/else allows at most one conflict
                    // for each modification.
                    AddConflict(DesktopPlaylistDeleted(desktopPlaylistId), DevicePlaylistModified(devicePlaylistId));
                }
            }

            // Discover conflicts resulting from deletions coinciding with changes
            foreach (var m in deviceChanges.Modifications)
            {
                // Device plan modifications come from the desktop: TargetId is checked against the
                // desktop plan's deletions, which are deletions made on the device.
                var desktopPlaylistId = m.TargetId;
                var devicePlaylistId = m.SourceId;

                // Did the desktop database change a list that the device changed/deleted?
                if (0 <= desktopChangeSet.BinarySearch(desktopPlaylistId))
                {
                    // Desktop modified against device deleted. The same pair can also be added by
                    // the first loop; the list does not remove duplicates.
                    AddConflict(DesktopPlaylistModified(desktopPlaylistId), DevicePlaylistDeleted(devicePlaylistId));
                }
            }
        }

        private PlaylistChange DesktopPlaylistModified(string desktopPlaylistId)
        {
            // GetPlaylist may return null here, and PlaylistModified would then throw when it
            // reads the playlist id.
            return new PlaylistModified(desktopRepository.GetPlaylist(desktopPlaylistId));
        }

        private PlaylistChange DesktopPlaylistDeleted(string desktopPlaylistId)
        {
            // Deselected is true when the desktop repository still returns the playlist even
            // though it counts as deleted.
            bool deselected = desktopRepository.GetPlaylist(desktopPlaylistId) != null;
            return new PlaylistDeleted(desktopPlaylistId, deselected);
        }

        private PlaylistChange DevicePlaylistModified(string devicePlaylistId)
        {
            return new PlaylistModified(deviceRepository.GetPlaylist(devicePlaylistId));
        }

        private PlaylistChange DevicePlaylistDeleted(string devicePlaylistId)
        {
            // A device deletion is never marked as deselected.
            return new PlaylistDeleted(devicePlaylistId, false);
        }

        /// <summary>
        /// Adds a conflict to the list of conflicts. Basically just for readability of <see cref="ConflictAnalyzer.CalculateConflicts"/>.
        /// </summary>
        /// <param name="desktopChange"></param>
        /// <param name="deviceChange"></param>
        private void AddConflict(PlaylistChange desktopChange, PlaylistChange deviceChange)
        {
            // Every conflict shares this analyzer's plan, so resolving one edits that plan
            // directly.
            Conflicts.Add(new PlaylistConflict(plan, desktopChange, deviceChange));
        }

        /// <summary>
        /// Get a list of desktop changes the user decided that Solbenex should now disregard.
        /// </summary>
        /// <returns></returns>
        public IList<Change> GetDesktopOverrides()
        {
            // Conflicts resolved automatically have already been removed from the list, so only
            // the caller's resolutions are reported here.
            List<Change> changes = new List<Change>();
            foreach (PlaylistConflict conflict in Conflicts)
            {
                if (conflict.Resolution == ConflictResolution.UseDeviceChange ||
                    conflict.Resolution == ConflictResolution.SkipConflict)
                {
                    // Currently skip conflicts => also use device change.
                    changes.Add(conflict.DesktopChange);
                }
            }
            return changes;
        }

        /// <summary>
        /// Get a list of playlist conflicts that cannot be resolved during this synchronization.
        /// </summary>
        /// <returns>a list of playlist conflicts that cannot be resolved during this synchronization.</returns>
        public IList<PlaylistConflict> GetSkippedPlaylistConflicts()
        {
            // Only SkipConflict counts. Conflicts still NotResolved are not returned.
            List<PlaylistConflict> skipped = new List<PlaylistConflict>();
            foreach (PlaylistConflict conflict in Conflicts)
            {
                if (conflict.Resolution == ConflictResolution.SkipConflict)
                {
                    skipped.Add(conflict);
                }
            }
            return skipped;
        }
    }
}
