/*
 * Enum naming the available sync modes: replicate, manual or backup.
 */
namespace Solbenex.SyncEngine {
    public enum SyncAlgorithm {
        Replicate,
        Manual,
        Backup
    }
}
