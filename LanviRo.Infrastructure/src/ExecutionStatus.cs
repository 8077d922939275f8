namespace LanviRo.Infrastructure
{
    /// <summary>
    /// Completed, Canceled and Error are final states; Initialized and Executing come before them.
    /// </summary>
    public enum ExecutionStatus
    {
        /// <summary>
        /// Command initialized but not started
        /// </summary>
        Initialized = 0,
        /// <summary>
        /// Command execution in progress
        /// </summary>
        Executing = 1,
        /// <summary>
        /// Command execution completed successfully
        /// </summary>
        Completed = 2,
        /// <summary>
        /// Command execution completed because of spontaneous cancellation
        /// </summary>
        Canceled = 3,
        /// <summary>
        /// Command execution completed incorrectly because of an error
        /// </summary>
        Error = 4,
    }
}
