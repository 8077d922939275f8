namespace LanviRo.Infrastructure
{
     /// <summary>
    /// Interface for commands.  Typical Command implementations of this interface 
    /// will provide event handling for tracking status and must provide its own time interval
    /// and early termination mecanisms.
    /// </summary>
    public interface ICommand
    {
        /// <summary>
        /// Uses the Status enum below, which has no failure or cancel state.
        /// </summary>
        Status Status { get; }
        void Execute();
    }

    /// <summary>
    /// Values are explicit so stored or compared numbers stay fixed.
    /// </summary>
    public enum Status
    {
        Pending = 0,
        Executing = 1,
        Completed = 2
    }
}
