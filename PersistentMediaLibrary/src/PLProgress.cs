namespace Solbenex.PersistentMediaLibrary
{
    /// <summary>
    /// Receives each progress report of a long library operation; the callee may set
    /// plProgress.Cancel to stop the operation at its next check.
    /// </summary>
    public delegate void PLProgressDelegate(PLProgress plProgress, string message, int index, int total);

    /// <summary>
    /// Progress and cancel channel between a long library operation (import, delete, migration)
    /// and whoever started it. The operation sets Total once it knows it, reports each step through
    /// OnProgress and stops when Cancel has been set.
    /// </summary>
    public class PLProgress
    {
        private readonly PLProgressDelegate progressDelegate;

        public PLProgress(PLProgressDelegate progressDelegate)
        {
            this.progressDelegate = progressDelegate;
        }

        public PLProgress(PLProgressDelegate progressDelegate, int total)
            : this(progressDelegate)
        {
            Total = total;
        }

        public bool Cancel { get; set; }

        public int Total { get; set; }

        /// <summary>
        /// Hands the step on to the delegate with the current Total; without a delegate the report
        /// goes nowhere.
        /// </summary>
        public void OnProgress(string message, int index)
        {
            if (progressDelegate != null)
                progressDelegate(this, message, index, Total);
        }
    }
}
