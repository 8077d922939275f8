/*
 * Two concrete sync steps built on SyncStepBase: one for adding and modifying media on the device
 * and one for deleting it. Each fills the planned counts from its part of the change set, hooks
 * the matching success and error collections of the sync result, and turns each added entry into a
 * SyncResultMedia row. The rows are added to Fails or Successes inside Post. UpdateSummary() reads
 * the success counters afterwards to build the final summary and IsFailed.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Threading;
using Solbenex.Repository;
using Solbenex.SyncEngine;
using Solbenex.Components.Common;

namespace LanviRo.Light.ViewModel {
    // a sync step, represented by data, includes some sync results
    public class AdditionSyncStep : SyncStepBase {

        /// <summary>
        /// One shared instance stands in as the exception for every out-of-space item, so those
        /// rows get an error id and FAQ link like other failures.
        /// </summary>
        static DiskFullException DISK_FULL_EX = new DiskFullException();

        #region Public Methods

        public AdditionSyncStep(SyncStep step, SyncChangeSet set, Dispatcher dispatcher)
            : base(step, set, dispatcher) {
        }
        #endregion // Public Methods
        #region Change Set

        protected override void UpdateSummary(SyncChangeSet set) {
            // Planned count is insertions plus modifications per type, e.g. 2 inserted and 1
            // modified songs give audioCount[0] = 3.
            audioCount[0] = set.Insertions.Counter[MediaType.Audio] + set.Modifications.Counter[MediaType.Audio];
            videoCount[0] = set.Insertions.Counter[MediaType.Video] + set.Modifications.Counter[MediaType.Video];
            imageCount[0] = set.Insertions.Counter[MediaType.Image] + set.Modifications.Counter[MediaType.Image];

            Summary = PrintSummary(false);
        }

        #endregion // Change Set

        #region Results

        /// <summary>
        /// Reads successSet, so it must run after Subscribe(SyncResult) has set it for this step.
        /// </summary>
        public override void UpdateSummary() {
            audioCount[1] = successSet.InsertionSuccesses.Counter[MediaType.Audio] + successSet.ModificationSuccesses.Counter[MediaType.Audio];
            videoCount[1] = successSet.InsertionSuccesses.Counter[MediaType.Video] + successSet.ModificationSuccesses.Counter[MediaType.Video];
            imageCount[1] = successSet.InsertionSuccesses.Counter[MediaType.Image] + successSet.ModificationSuccesses.Counter[MediaType.Image];

            Summary = PrintSummary(true);
            IsFailed = AnyCountMismatch();
        }

        protected override void Subscribe() {
            if (!isSubscribed) {
                // Insertion and modification successes share one handler because both become plain
                // success rows.
                successSet.InsertionSuccesses.CollectionChanged += OnSuccessesChanged;
                successSet.ModificationSuccesses.CollectionChanged += OnSuccessesChanged;

                // Each error source has its own handler because its entries carry a different
                // tuple shape.
                failSet.InsertionErrors.CollectionChanged += OnInsertionErrorsChanged;
                failSet.ModificationErrors.CollectionChanged += OnModificationErrorsChanged;
                // Media refused for lack of space arrive without an exception and are reported
                // with DISK_FULL_EX.
                failSet.OutOfSpaceMedia.CollectionChanged += OnOutOfSpaceCollectionChanged;

                isSubscribed = true;
            }
        }

        protected override void Unsubscribe() {
            if (isSubscribed) {
                successSet.InsertionSuccesses.CollectionChanged -= OnSuccessesChanged;
                successSet.ModificationSuccesses.CollectionChanged -= OnSuccessesChanged;

                failSet.InsertionErrors.CollectionChanged -= OnInsertionErrorsChanged;
                failSet.ModificationErrors.CollectionChanged -= OnModificationErrorsChanged;
                failSet.OutOfSpaceMedia.CollectionChanged -= OnOutOfSpaceCollectionChanged;

                // Cleared so that a later Subscribe() can attach the handlers again.
                isSubscribed = false;
            }
        }

        /// <summary>
        /// Only e.NewItems is read, so only added entries are reported. The list change itself is
        /// handed to Post.
        /// </summary>
        void OnInsertionErrorsChanged(object sender, NotifyCollectionChangedEventArgs e) {
            Post(() => {
                foreach (DTuple<IMedia, Exception> added in e.NewItems)
                    AddError(new SyncResultMedia(added.Value1, added.Value2));
            });
        }

        void OnModificationErrorsChanged(object sender, NotifyCollectionChangedEventArgs e) {
            Post(() => {
                foreach (DTuple<IMedia, IMedia, Exception> added in e.NewItems) {
                    // Prefers the second media of the pair and falls back to the first when it is
                    // null.
                    var media = added.Value2 ?? added.Value1;
                    AddError(new SyncResultMedia(media, added.Value3));
                }
            });
        }

        void OnOutOfSpaceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            Post(() => {
                foreach (DTuple<IMedia> added in e.NewItems) {
                    AddError(new SyncResultMedia(added.Value, DISK_FULL_EX));
                }
            });
        }

        void OnSuccessesChanged(object sender, NotifyCollectionChangedEventArgs e) {
            Post(() => {
                foreach (DTuple<IMedia, IMedia> added in e.NewItems) {
                    // Same preference as for modification errors: the second media if present,
                    // otherwise the first.
                    var media = added.Value2 ?? added.Value1;
                    AddSuccess(new SyncResultMedia(media, null));
                }
            });
        }

        #endregion // Results
    }

    // a sync step, represented by data, includes some sync results
    public class DeletionSyncStep : SyncStepBase {

        #region Public Methods
        /// <summary>
        /// Uses only the deletion part of the change set and of the result sets.
        /// </summary>
        public DeletionSyncStep(SyncStep step, SyncChangeSet set, Dispatcher dispatcher)
            : base(step, set, dispatcher) {

        }
        #endregion // Public Methods

        #region Change Set

        protected override void UpdateSummary(SyncChangeSet set) {
            // Planned counts are the per-type deletion counters of the change set.
            audioCount[0] = set.Deletions.Counter[MediaType.Audio];
            videoCount[0] = set.Deletions.Counter[MediaType.Video];
            imageCount[0] = set.Deletions.Counter[MediaType.Image];

            Summary = PrintSummary(false);
        }

        #endregion // Change Set

        #region Results

        /// <summary>
        /// Succeeded counts come from the deletion successes alone, then the summary and IsFailed
        /// are recomputed the same way as for additions.
        /// </summary>
        public override void UpdateSummary() {
            audioCount[1] = successSet.DeletionSuccesses.Counter[MediaType.Audio];
            videoCount[1] = successSet.DeletionSuccesses.Counter[MediaType.Video];
            imageCount[1] = successSet.DeletionSuccesses.Counter[MediaType.Image];

            Summary = PrintSummary(true);
            IsFailed = AnyCountMismatch();
        }

        protected override void Subscribe() {
            if (!isSubscribed) {
                successSet.DeletionSuccesses.CollectionChanged += OnSuccessesChanged;
                failSet.DeletionErrors.CollectionChanged += OnErrorsChanged;

                isSubscribed = true;
            }
        }

        protected override void Unsubscribe() {
            if (isSubscribed) {
                successSet.DeletionSuccesses.CollectionChanged -= OnSuccessesChanged;
                failSet.DeletionErrors.CollectionChanged -= OnErrorsChanged;

                isSubscribed = false;
            }
        }

        /// <summary>
        /// Each (media, exception) entry becomes one error row, queued through Post like the other
        /// handlers.
        /// </summary>
        void OnErrorsChanged(object sender, NotifyCollectionChangedEventArgs e) {
            Post(() => {
                foreach (DTuple<IMedia, Exception> i in e.NewItems)
                    AddError(new SyncResultMedia(i.Value1, i.Value2));
            });
        }

        /// <summary>
        /// Deletion successes carry a single media, which becomes a success row with no exception.
        /// </summary>
        void OnSuccessesChanged(object sender, NotifyCollectionChangedEventArgs e) {
            Post(() => {
                foreach (DTuple<IMedia> added in e.NewItems)
                    AddSuccess(new SyncResultMedia(added.Value, null));
            });
        }

        #endregion // Results
    }
}
