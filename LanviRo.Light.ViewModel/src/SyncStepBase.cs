/*
 * Base view model for one visible step of a sync, such as importing, adding or deleting media. At
 * construction the derived class fills the planned per-type counts and the summary text.
 * Subscribe(SyncResult) then picks the success and error sets for the step and lets the derived
 * class hook their change events. The derived handlers feed result rows into Fails and Successes.
 * UpdateSummary() later fills the succeeded counts, rewrites the summary as "x of y" where counts
 * differ and sets IsFailed. Cleanup unhooks the events before base cleanup.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Command;
using Solbenex.Components.Common;
using Solbenex.Repository;
using Solbenex.SyncEngine;
using System.Text;

namespace LanviRo.Light.ViewModel {
    public abstract class SyncStepBase : DtViewModelBase {

        #region Constants

        const string IsFailedProperty = "IsFailed";
        const string SummaryPropertyName = "Summary";
        const string InProgressPropertyName = "InProgress";
        const string AnyFailedPropertyName = "AnyFailed";
        const string AnySucceededPropertyName = "AnySucceeded";

        #endregion // Constants

        #region Class Members

        /// <summary>
        /// Indexed by (int)SyncStep, then: 0 in-progress verb, 1 completed verb, 2 caption for
        /// successes, 3 caption for failures.
        /// </summary>
        protected static string[][] labels;     // labels to describe what we are doing in each step

        EventHandler stepSelected = delegate { }; // Step Selected event

        /// <summary>
        /// Each array is [planned, succeeded]. The planned slot is filled by UpdateSummary(set) and
        /// the succeeded slot by UpdateSummary().
        /// </summary>
        protected int[] audioCount = new int[2];    // total # of audio/video/image items, 0 index is the number in the change set (total), 1 index is the number that succeeded (result)
        protected int[] videoCount = new int[2];
        protected int[] imageCount = new int[2];

        protected SyncResult result;      // SyncResult (will be subscribing to the RepoResult in it)
        protected SyncResult.ChangeSetSuccesses<IMedia> successSet;
        protected SyncResult.ChangeSetErrors<IMedia> failSet;
        protected Boolean isSubscribed;

        String summary; // The summary that will be displayed at the top of the step

        Boolean inProgress; // True if the views should be in a 'spinning' mode, false if not
        Boolean anyResult;  // true if we have any items to display
        Boolean isSelected = false;

        /// <summary>
        /// Null means there is nothing to judge because the change set is empty; see
        /// AnyCountMismatch.
        /// </summary>
        Boolean? isFailed = null;   // True if the number of successfully added items does not match with the number that was in the change set

        // strings to describe each of the steps of the sync
        static SyncStepBase() {
            // Six slots, but only Importing, Addition, Deletion and Exporting get arrays; the
            // remaining slots stay null.
            labels = new string[6][];
            labels[(int)SyncStep.Importing] = new string[] { Properties.Resources.SyncResultImporting, Properties.Resources.SyncResultImported, Properties.Resources.SyncResultSuccessfullyImported, Properties.Resources.SyncResultFailedToImport };
            labels[(int)SyncStep.Addition] = new string[] { Properties.Resources.SyncResultAdding, Properties.Resources.SyncResultAdded, Properties.Resources.SyncResultSuccessfullyAdded, Properties.Resources.SyncResultFailedToAdd };
            labels[(int)SyncStep.Deletion] = new string[] { Properties.Resources.SyncResultRemoving, Properties.Resources.SyncResultRemoved, Properties.Resources.SyncResultSuccessfullyDeleted, Properties.Resources.SyncResultFailedToDelete };
            // Exporting has no in-progress or completed verbs, so PrintSummary prefixes an empty
            // string plus a space for this step.
            labels[(int)SyncStep.Exporting] = new string[] { "", "", Properties.Resources.SyncResultSuccessfullyExported, Properties.Resources.SyncResultFailedToExport };
        }

        #endregion // Class Members

        #region Commands

        public RelayCommand StepSelectedCommand { get; private set; }

        private void OnStepSelected() {
            stepSelected(this, EventArgs.Empty); 
        }

        public event EventHandler StepSelected {
            add { stepSelected += value; }
            remove { stepSelected -= value; }
        }

        /// <summary>
        /// Planning, Metadata and Finalizing return an empty string; any other step indexes labels,
        /// so complete must be 0 to 3.
        /// </summary>
        static internal string GetLabel(SyncStep step, int complete) {
            return
                step == SyncStep.Planning || step == SyncStep.Metadata || step == SyncStep.Finalizing ? String.Empty
                : labels[(int)step][complete];
        }
        #endregion

        #region Public Methods

        protected SyncStepBase(SyncStep step, SyncChangeSet set, Dispatcher dispatcher)
            : base(dispatcher) {
            Step = step;
            // Calls the derived override before the derived constructor body runs, so the override
            // may rely only on base fields such as the count arrays.
            UpdateSummary(set);
            // The command can run only when the step has at least one result row to show.
            StepSelectedCommand = new RelayCommand(OnStepSelected, () => AnyResult);
            // Step must be one of the four steps with a labels entry; for the others
            // labels[(int)Step] is null and indexing it throws.
            Fails = new SyncResultItemCollection(SyncStepBase.labels[(int)Step][3]);
            Successes = new SyncResultItemCollection(SyncStepBase.labels[(int)Step][2]);
        }

        #endregion // Public Methods

        #region Change Set

        public SyncStep Step { get; protected set; }

        protected abstract void UpdateSummary(SyncChangeSet set);  // update the change set part of the summary

        /// <summary>
        /// True when the change set planned no audio, video or image items for this step.
        /// </summary>
        public virtual Boolean IsEmpty {
            get { return (audioCount[0] == 0 && videoCount[0] == 0 && imageCount[0] == 0); }
        }

        #endregion // Change Set

        #region Results

        public Boolean? IsFailed {
            get { return isFailed; }
            // Compares both the value and HasValue, so a change from null to false still notifies
            // even though both read as false by default.
            protected set { if (isFailed.GetValueOrDefault() == value.GetValueOrDefault() && isFailed.HasValue == value.HasValue) return; isFailed = value; RaisePropertyChanged(IsFailedProperty); }
        }

        public String Summary {
            get { return summary; }
            protected set { if (summary == value) return; summary = value; RaisePropertyChanged(SummaryPropertyName); }
        }

        public Boolean InProgress {
            get { return inProgress; }
            set {
                if (inProgress == value)
                    return;

                inProgress = value;
                RaisePropertyChanged(InProgressPropertyName);

                // Views bound to the step command re-query CanExecute whenever progress toggles.
                StepSelectedCommand.RaiseCanExecuteChanged();
            }
        }

        // update the summary after completion has ended
        public abstract void UpdateSummary();

        /// <summary>
        /// Both captions come from labels[Step] in the constructor: index 3 for Fails and index 2
        /// for Successes.
        /// </summary>
        public SyncResultItemCollection Fails { get; private set; }
        public SyncResultItemCollection Successes { get; private set; }

        public Boolean AnyFailed {
            get { return Fails.Count > 0; }
        }

        public Boolean AnySucceeded {
            get { return Successes.Count > 0; }
        }

        public Boolean AnyResult {
            get { return anyResult; }
            set {
                if (anyResult == value)
                    return;

                anyResult = value;
                RaisePropertyChanged("AnyResult");
            }
        }

        // add an error to the list of Fails
        protected void AddError(SyncResultItem item) {
            Fails.Add(item);
            // Items are only added here, so the first item is the only point where AnyFailed
            // changes from false to true.
            if (Fails.Count == 1)
                RaisePropertyChanged(AnyFailedPropertyName);

            AnyResult = true;
        }

        // add a success to the successes list
        protected void AddSuccess(SyncResultItem item) {
            Successes.Add(item);
            if (Successes.Count == 1)
                RaisePropertyChanged(AnySucceededPropertyName);

            AnyResult = true;
        }

        /// <summary>
        /// Labels are English and chosen by count: 1 is singular, above 1 plural, and 0 or below
        /// gives an empty string.
        /// </summary>
        static String GetMediaLabelByCount(MediaType type, Int32 count) {
            switch (type) {
                case MediaType.Audio:
                    return count == 1 ? "Song" : count > 1 ? "Songs" : String.Empty;
                case MediaType.Video:
                    return count == 1 ? "Video" : count > 1 ? "Videos" : String.Empty;
                case MediaType.Image:
                    return count == 1 ? "Image" : count > 1 ? "Images" : String.Empty;
            }
            return String.Empty;
        }

        /// <summary>
        /// Skips types with nothing planned. hasCount is shared across the calls so that every
        /// entry after the first gets a ", " prefix. The plural comes from the planned count, e.g.
        /// [3,2] as a result gives "2 of 3 Songs" and [3,3] gives "3 Songs".
        /// </summary>
        static void AppendFormattedMediaCount(StringBuilder builder, MediaType type, Boolean isResult, Int32[] count, ref Boolean hasCount) {
            if (count[0] > 0) {
                var label = String.Empty;

                if (!isResult || (isResult && count[0] == count[1]))
                    label = String.Format("{0}{1} {2}", hasCount ? ", " : String.Empty, count[0], GetMediaLabelByCount(type, count[0]));
                else
                    label = String.Format("{0}{1} of {2} {3}", hasCount ? ", " : String.Empty, count[1], count[0], GetMediaLabelByCount(type, count[0]));

                builder.Append(label);
                hasCount = true;
            }
        }

        static Boolean CountMismatch(Int32[] counts) {
            // True when some planned items did not succeed: [3,2] is true, while [3,3] and [0,0]
            // are false.
            return counts[0] > 0 && counts[0] > counts[1];
        }

        /// <summary>
        /// Null for an empty change set, otherwise true if any media type fell short of its planned
        /// count.
        /// </summary>
        protected Boolean? AnyCountMismatch() {
            if (IsEmpty)
                return null;

            return CountMismatch(audioCount) || CountMismatch(videoCount) || CountMismatch(imageCount);
        }

        protected String PrintSummary(Boolean isResult) {
            var builder = new StringBuilder();
            Boolean hasCount = false;

            // Order is fixed: audio, then video, then image. For example audio [3,2] and video
            // [1,1] as a result give "2 of 3 Songs, 1 Video".
            AppendFormattedMediaCount(builder, MediaType.Audio, isResult, audioCount, ref hasCount);
            AppendFormattedMediaCount(builder, MediaType.Video, isResult, videoCount, ref hasCount);
            AppendFormattedMediaCount(builder, MediaType.Image, isResult, imageCount, ref hasCount);

            // The step verb is prefixed only when some count was written, so an empty change set
            // yields an empty summary.
            if (hasCount)
                builder.Insert(0, labels[(int)Step][isResult ? 1 : 0] + " ");

            return builder.ToString();
        }

        internal void Subscribe(SyncResult result) {
            // Returns early for the same result object, so calling this again with it hooks
            // nothing new.
            if (this.result == result)
                return;

            this.result = result;

            // Importing reads the desktop sets; Addition and Deletion both read the device sets.
            // For any other step successSet and failSet keep their earlier values.
            if (Step == SyncStep.Importing) {
                successSet = result.Successes.DesktopSuccesses.CatalogSuccesses;
                failSet = result.Errors.DesktopErrors.CatalogErrors;
            } else if (Step == SyncStep.Deletion) {
                successSet = result.Successes.DeviceSuccesses.CatalogSuccesses;
                failSet = result.Errors.DeviceErrors.CatalogErrors;
            } else if (Step == SyncStep.Addition) {
                successSet = result.Successes.DeviceSuccesses.CatalogSuccesses;
                failSet = result.Errors.DeviceErrors.CatalogErrors;
            }

            // The derived Subscribe attaches handlers only while isSubscribed is false.
            Subscribe();
        }

        public override void Cleanup() {
            // Event handlers are detached before base cleanup runs.
            Unsubscribe();
            base.Cleanup();
        }

        // subscribes to events to catch the success and failures of the step
        protected abstract void Subscribe();       // attach event handlers

        // unsubscribe from all events
        protected abstract void Unsubscribe();

        public Boolean IsSelected {
            get { return isSelected; }
            set {
                if (isSelected == value)
                    return;
                isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        #endregion // Results
    }
}
