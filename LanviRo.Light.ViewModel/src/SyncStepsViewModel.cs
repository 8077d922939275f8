/*
 * Keeps the ordered list of sync steps that the status view shows. Setting Plan discards the old
 * steps and builds Import, Addition, Deletion and Export steps from the plan, dropping any that
 * are empty. Setting Result subscribes the steps present at that moment. SetCurrentStep advances
 * progress, and OnStepSelected keeps selection exclusive before re-raising it as StepSelected.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using Solbenex.SyncEngine;

namespace LanviRo.Light.ViewModel {
    /// <summary>
    /// Model for the status view, consisting of steps a sync consists of.
    /// </summary>
    public class SyncStepsViewModel : ObservableCollection<SyncStepBase> {

        private Dispatcher dispatcher;
        private SyncPlan plan;
        private SyncResult result;
        /// <summary>
        /// Starts at Planning and returns to it whenever Plan changes, so the first SetCurrentStep
        /// call must name a later step.
        /// </summary>
        private SyncStep currentStep = SyncStep.Planning;

        /// <summary>
        /// Raised when a sync step is selected
        /// </summary>
        public event EventHandler<SyncStepEventArgs> StepSelected = (sender, param) => { };

        public SyncStepsViewModel(Dispatcher dispatcher) {
            this.dispatcher = dispatcher;            
        }

        /// <summary>
        /// Gets or set the plan.
        /// </summary>
        /// <value>
        /// The plan.
        /// </value>
        public SyncPlan Plan {
            get { return plan; }
            set {
                if (plan == value) {
                    return;
                }
                plan = value;
                // Old steps are torn down before the new plan's steps are built. Setting Plan to
                // null therefore leaves the collection empty, which is what Reset relies on.
                RemoveSteps();
                currentStep = SyncStep.Planning;
                AddSteps();
            }
        }

        /// <summary>
        /// Gets or set the sync result.
        /// </summary>
        /// <value>
        /// The result.
        /// </value>
        public SyncResult Result {
            get { return result; }
            set {
                if (result == value) {
                    return;
                }
                result = value;
                // Only steps already in the collection are subscribed, so steps added afterwards
                // through AddStep do not get this result.
                if (result != null) {
                    foreach (var step in this) {
                        step.Subscribe(result);
                    }
                }
            }
        }

        /// <summary>
        /// Linear search that returns null when the step was skipped as empty or no plan is set.
        /// </summary>
        public SyncStepBase this[SyncStep s] {
            get {
                foreach (var step in this) {
                    if (step.Step == s) {
                        return step;
                    }
                }
                return null;
            }
        }

        private void RemoveSteps() {
            if (Count <= 0) {
                return;
            }            
            foreach (var step in this) {
                // Each step is unhooked and cleaned up before Clear, so discarded steps cannot
                // raise selection events into this collection.
                step.StepSelected -= OnStepSelected;
                step.Cleanup();
            }
            Clear();
        }

        private void AddSteps() {
            if (plan == null) {
                return;
            }
            AddStep(new AdditionSyncStep(SyncStep.Import, plan.DesktopPlan.CatalogChanges, dispatcher));
            AddStep(new AdditionSyncStep(SyncStep.Addition, plan.DevicePlan.CatalogChanges, dispatcher));
            AddStep(new DeletionSyncStep(SyncStep.Deletion, plan.DevicePlan.CatalogChanges, dispatcher));
            // The export step receives the whole desktop plan because its IsEmpty also looks at
            // catalog metadata changes.
            AddStep(new ReverseSyncStep(SyncStep.Export, plan.DesktopPlan, dispatcher));
        }

        /// <summary>
        /// Adds an item to the collection unless it's an empty step.
        /// </summary>
        /// <param name="step">The step.</param>
        public void AddStep(SyncStepBase step) {
            if (!step.IsEmpty) {
                step.StepSelected += OnStepSelected;
                Add(step);
            }
        }

        void OnStepSelected(object sender, EventArgs e) {
            // The sender must be a SyncStepBase, otherwise this cast throws.
            var step = (SyncStepBase) sender;
            foreach (var s in this) {
                s.IsSelected = (s == step);
            }
            StepSelected(this, new SyncStepEventArgs(step));
        }

        internal void SetCurrentStep(SyncStep step) {
            // Steps must arrive in strictly increasing enum order; repeating the current step also
            // throws.
            if (currentStep >= step) {
                throw new InvalidOperationException(String.Format("Sync updates out of order: current = {0}, next = {1}", currentStep, step));
            }
            SyncStepBase current = null;
            foreach (var s in this) {
                s.InProgress = false;
                if (s.Step == step) {
                    current = s;
                } else if (s.Step == currentStep) {
                    // The step being left gets its final summary. If the new step was skipped as
                    // empty, every step ends up not in progress.
                    s.UpdateSummary();
                }
            }
            currentStep = step;
            if (current != null) {
                current.InProgress = true;
            }
        }

        internal string CurrentStepLabel {
            get { return SyncStepBase.GetLabel(currentStep, 0); }
        }

        internal void Reset() {
            Plan = null;
        }
    }

    public class SyncStepEventArgs : EventArgs {

        public SyncStepBase Step { get; private set; }

        public SyncStepEventArgs(SyncStepBase step) {
            Step = step;
        }
    }
}
