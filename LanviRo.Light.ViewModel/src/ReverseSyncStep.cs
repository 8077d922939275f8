/*
 * Reports progress and results for the step that pushes playlist changes back to the desktop
 * library. The planned count of playlist insertions and modifications becomes the in-progress
 * summary. Once Subscribe has attached handlers to the result's playlist success and error
 * collections, each new entry is wrapped in Post and copied into this step's own success or error
 * list as a SyncResultPlaylist. When the step ends, UpdateSummary() compares the planned count
 * with the net successes to pick the final text and set IsFailed.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Windows.Threading;
using Solbenex.Components.Common;
using Solbenex.SyncEngine;

namespace LanviRo.Light.ViewModel {
    public class ReverseSyncStep : SyncStepBase {

        private LibraryPlan desktopPlan;
        /// <summary>
        /// Slot 0 holds the planned playlist count and slot 1 the net successful count; the two
        /// overloads of UpdateSummary fill them in that order.
        /// </summary>
        private int[] playlistCount = new int[2];

        public ReverseSyncStep(SyncStep step, LibraryPlan desktopPlan, Dispatcher dispatcher) :
            base(step, desktopPlan.PlaylistChanges, dispatcher) {
            this.desktopPlan = desktopPlan;
        }

        /// <summary>
        /// Slot 0 stays 0 until UpdateSummary(SyncChangeSet) runs, so the step counts as empty only
        /// when neither playlist changes nor catalog metadata changes are planned.
        /// </summary>
        public override bool IsEmpty {
            get {
                return playlistCount[0] == 0 && desktopPlan.CatalogChanges.Metadata.Count == 0;
            }
        }

        protected override void UpdateSummary(SyncChangeSet set) {
            // Only insertions and modifications are counted, so a set holding only other kinds of
            // change leaves the count at 0 and shows the generic text.
            playlistCount[0] = set.Insertions.Count + set.Modifications.Count;
            if (playlistCount[0] > 0) {
                Summary = playlistCount[0] > 1 ?
                    String.Format(CultureInfo.CurrentUICulture, "Updating {0} playlists in iTunes", playlistCount[0]) :
                    "Updating iTunes playlist";
            } else {
                Summary = "Updating iTunes";
            }
        }

        public override void UpdateSummary() {
            // Net successes are insertion successes plus modification successes minus export
            // errors; for example 3 + 2 - 1 gives 4.
            playlistCount[1] = result.Successes.DesktopSuccesses.PlaylistSuccesses.InsertionSuccesses.Count +
                result.Successes.DesktopSuccesses.PlaylistSuccesses.ModificationSuccesses.Count -
                result.Errors.DesktopErrors.PlaylistErrors.ExportErrors.Count;
            // Clamped at 0 so that export errors outnumbering successes never yield a negative
            // count.
            playlistCount[1] = Math.Max(playlistCount[1], 0);
            if (playlistCount[0] > 0) {
                // With 5 planned and 4 net successes, neither the first nor the second branch
                // matches, so the text reads "Updated 4 of 5 iTunes playlists" and IsFailed
                // becomes true.
                if (playlistCount[0] == playlistCount[1]) {
                    Summary = playlistCount[0] > 1 ? String.Format(CultureInfo.CurrentUICulture,
                        "Updated {0} iTunes playlists", playlistCount[0]) :
                        "Updated iTunes playlist";
                } else if (playlistCount[1] == 0) {
                    Summary = playlistCount[0] == 1 ?
                        "Couldn't update iTunes playlist" :
                        "Couldn't update any iTunes playlists";
                } else {
                    Summary = String.Format(CultureInfo.CurrentUICulture,
                        "Updated {0} of {1} iTunes playlists", playlistCount[1], playlistCount[0]);
                }
                IsFailed = playlistCount[0] > playlistCount[1];
            } else {
                Summary = "Updated iTunes";
                IsFailed = false;
            }
        }

        /// <summary>
        /// The isSubscribed guard keeps a repeated call from attaching each handler twice. Both
        /// success collections share one handler because their entries have the same tuple shape.
        /// </summary>
        protected override void Subscribe() {
            if (!isSubscribed) {
                result.Successes.DesktopSuccesses.PlaylistSuccesses.InsertionSuccesses.CollectionChanged +=
                    OnSuccessesChanged;
                result.Successes.DesktopSuccesses.PlaylistSuccesses.ModificationSuccesses.CollectionChanged +=
                    OnSuccessesChanged;
                result.Errors.DesktopErrors.PlaylistErrors.InsertionErrors.CollectionChanged += OnInsertionErrorsChanged;
                result.Errors.DesktopErrors.PlaylistErrors.ModificationErrors.CollectionChanged +=
                    OnModificationErrorsChanged;
                result.Errors.DesktopErrors.PlaylistErrors.ExportErrors.CollectionChanged += OnExportErrorsChanged;
                isSubscribed = true;
            }
        }

        /// <summary>
        /// Detaches exactly the handlers Subscribe attached and clears the flag, so a later
        /// Subscribe can attach them again.
        /// </summary>
        protected override void Unsubscribe() {
            if (isSubscribed) {
                result.Successes.DesktopSuccesses.PlaylistSuccesses.InsertionSuccesses.CollectionChanged -=
                    OnSuccessesChanged;
                result.Successes.DesktopSuccesses.PlaylistSuccesses.ModificationSuccesses.CollectionChanged -=
                    OnSuccessesChanged;
                result.Errors.DesktopErrors.PlaylistErrors.InsertionErrors.CollectionChanged -=
                    OnInsertionErrorsChanged;
                result.Errors.DesktopErrors.PlaylistErrors.ModificationErrors.CollectionChanged -=
                    OnModificationErrorsChanged;
                result.Errors.DesktopErrors.PlaylistErrors.ExportErrors.CollectionChanged -= OnExportErrorsChanged;
                isSubscribed = false;
            }
        }

        private void OnModificationErrorsChanged(object sender, NotifyCollectionChangedEventArgs e) {
            Post(() => {
                        foreach (var d in e.NewItems) {
                            var i = (DTuple<Solbenex.Repository.IPlaylist, Solbenex.Repository.IPlaylist, Exception>)d;
                            // The second playlist is preferred, and the first is used only when
                            // the second is null.
                            var p = i.Value2 ?? i.Value1;
                            AddError(new SyncResultPlaylist(p, i.Value3));
                        }
                    });
        }

        private void OnInsertionErrorsChanged(object sender, NotifyCollectionChangedEventArgs e) {
            Post(() => {
                        foreach (var d in e.NewItems) {
                            var i = (DTuple<Solbenex.Repository.IPlaylist, Exception>)d;
                            AddError(new SyncResultPlaylist(i.Value1, i.Value2));
                        }
                    });
        }

        private void OnExportErrorsChanged(object sender, NotifyCollectionChangedEventArgs e) {
            Post(() => {
                        foreach (var d in e.NewItems) {
                            var i = (DTuple<Solbenex.Repository.IPlaylist, Exception>)d;
                            AddError(new SyncResultPlaylist(i.Value1, i.Value2));
                            // A playlist that fails to export was first recorded as a success.
                            // Removing it here keeps it from showing in both lists, which matches
                            // the export-error subtraction in UpdateSummary().
                            RemoveFromSuccesses(i.Value1);
                        }
                    });
        }

        private void OnSuccessesChanged(object sender, NotifyCollectionChangedEventArgs e) {
            Post(() => {
                        foreach (var d in e.NewItems) {
                            var i = (DTuple<Solbenex.Repository.IPlaylist, Solbenex.Repository.IPlaylist>)d;
                            var p = i.Value2 ?? i.Value1;
                            AddSuccess(new SyncResultPlaylist(p, null));
                        }
                    });
        }

        /// <summary>
        /// Removes only the first success whose PlaylistId equals the playlist's Id. A null
        /// playlist, or an entry with an empty id, never causes a removal.
        /// </summary>
        private void RemoveFromSuccesses(Solbenex.Repository.IPlaylist playlist) {
            if (playlist == null) {
                return;
            }
            int index = -1;
            for (int i = 0; i < Successes.Count; i++) {
                var item = Successes[i] as SyncResultPlaylist;
                if (item != null && !String.IsNullOrEmpty(item.PlaylistId) &&
                    item.PlaylistId.Equals(playlist.Id)) {
                    index = i;
                    break;
                }
            }
            if (index > -1 && index < Successes.Count) {
                Successes.RemoveAt(index);
            }
        }
    }
}
