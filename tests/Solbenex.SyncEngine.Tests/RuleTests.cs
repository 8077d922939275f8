/*
 * Tests for sync bookkeeping rules. MediaCountingList counts typed adds and removes per MediaType
 * and offers Find, MoveElement and Transform. SyncChangeSet.IsEmpty ignores Skips and Export. A
 * PlaylistConflict that disregards changes removes both sides' playlist deletions from its
 * SyncPlan.
 */
using System.Collections.Generic;
using Solbenex.Components.Common;
using Solbenex.Repository;
using Xunit;

namespace Solbenex.SyncEngine.Tests
{
    public class RuleTests
    {
        [Fact]
        public void OnlyTheTypedAddAndRemoveCount()
        {
            var list = new MediaCountingList<string>();
            list.Add("song", MediaType.Audio);
            list.Add("photo", MediaType.Image);
            // The untyped add still joins the list, but the None counter stays 0 as asserted
            // below.
            list.Add("untyped");
            // Removing an item that is not in the list still counts down.
            list.Remove("missing", MediaType.Audio);

            Assert.Equal(new[] { "song", "photo", "untyped" }, list);
            // Audio goes +1 for "song" and −1 for removing "missing", ending at 0, while Image
            // stays at 1.
            Assert.Equal(0, list.Counter[MediaType.Audio]);
            Assert.Equal(1, list.Counter[MediaType.Image]);
            Assert.Equal(0, list.Counter[MediaType.None]);
        }

        [Fact]
        public void SkipsAndExportLeaveAChangeSetEmpty()
        {
            var changes = new SyncChangeSet();
            changes.Skips.Add("playlist");
            changes.Export = true;
            Assert.True(changes.IsEmpty);

            // Only a real change such as a metadata modification makes the set non-empty.
            changes.Metadata.Add(new Modification("a", "b"));
            Assert.False(changes.IsEmpty);
        }

        [Fact]
        public void FindGivesTheFirstMatchingIndexAndMoveElementBringsItForward()
        {
            var modifications = new MediaCountingList<Modification>();
            modifications.Add(new Modification("a", "1"));
            modifications.Add(new Modification("b", "2"));
            modifications.Add(new Modification("c", "2"));

            // Two items have TargetId "2" and Find returns the first index, 1, while no match
            // returns -1.
            Assert.Equal(1, modifications.Find(m => m.TargetId == "2"));
            Assert.Equal(-1, modifications.Find(m => m.TargetId == "3"));

            // Moving index 2 to index 0 shifts the others back, turning a,b,c into c,a,b.
            modifications.MoveElement(2, 0);
            Assert.Equal(new[] { "c", "a", "b" }, modifications.Transform(m => m.SourceId));
        }

        [Fact]
        public void DisregardedConflictDropsBothChangesAndSkipsThePlaylist()
        {
            var plan = new SyncPlan();
            plan.DesktopPlan.PlaylistChanges.Deletions.Add("desktop list");
            plan.DevicePlan.PlaylistChanges.Deletions.Add("device list");
            var conflict = new PlaylistConflict(plan, new PlaylistDeleted("desktop list", false), new PlaylistDeleted("device list", false));

            // Both deletions are dropped, leaving the plan empty, and the desktop playlist's id is
            // recorded as a skip on the device side.
            conflict.DisregardChanges();

            Assert.True(plan.IsEmpty);
            Assert.Equal(new[] { "desktop list" }, plan.DevicePlan.PlaylistChanges.Skips);
            Assert.Equal(ConflictResolution.SkipConflict, conflict.Resolution);
        }
    }
}
