/*
 * A parameterless callback that returns a bool telling whether the work is cancelled.
 */
namespace Solbenex.PersistentMediaLibrary {
    public delegate bool IsCancelledDelegate();    
}
