/*
 * Enums naming an item's change kind and how a sync conflict is settled.
 */
namespace Solbenex.SyncEngine {
    public enum ChangeType {
        Modified,
        Deleted
    }

    public enum ConflictResolution {
        NotResolved,
        SkipConflict,
        UseDesktopChange,
        UseDeviceChange
    }
}
