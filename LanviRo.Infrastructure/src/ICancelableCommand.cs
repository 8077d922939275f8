using System;

namespace LanviRo.Infrastructure
{
    /// <summary>
    /// Interface for commands that can be synchronously canceled.  
    /// </summary>
    public interface ICancelableCommand
    {
        /// <summary>
        /// Gets the execution status of the command.
        /// </summary>
        ExecutionStatus Status { get; }

        /// <summary>
        /// Starts the execution of the command. The command can be canceled using the Cancel method.
        /// </summary>
        void Execute();
        
        /// <summary>
        /// Cancels the execution of the command. 
        /// </summary>
        void Cancel();

        /// <summary>
        /// Raised when command completes execution.
        /// </summary>
        event EventHandler Completed;
        
        /// <summary>
        /// Raised when command is successfully canceled.
        /// </summary>
        event EventHandler Canceled;

        /// <summary>
        /// Raised when command begins execution.
        /// </summary>
        event EventHandler Begin;

        /// <summary>
        /// Raised when command gets an error.
        /// </summary>
        event EventHandler<ExceptionEventArgs> CommandError;
    }
}
