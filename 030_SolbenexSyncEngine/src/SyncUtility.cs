using Solbenex.Components.Common;
using Solbenex.Repository;

namespace Solbenex.SyncEngine {
    /// <summary>
    /// An empty class with no members.
    /// </summary>
    class SyncUtility {
    }
}
