namespace Solbenex.SyncEngine
{
    /// <summary>
    /// This class represents a (synchronization) conflict has been encountered while comparing
    /// the desktop change set with the device change set.
    /// </summary>
    public abstract class Conflict
    {
        /// <summary>
        /// Resolve the conflict by considering the <see cref="DesktopChange"/> the only relevant change.
        /// </summary>
        public abstract void ResolveUsingDesktopChange();

        /// <summary>
        /// Resolve the conflict by considering the <see cref="DeviceChange"/> the only relevant change.
        /// </summary>
        public abstract void ResolveUsingDeviceChange();

        /// <summary>
        /// Resolve the conflict by disregarding both the <see cref="DesktopChange"/> and the <see cref="DeviceChange"/>.
        /// </summary>
        public abstract void DisregardChanges();

        /// <summary>
        /// Shared with subclasses, which edit the desktop or device change sets of this plan when a
        /// conflict is resolved.
        /// </summary>
        protected SyncPlan Plan { get; set; }

        /// <summary>
        /// The change on the desktop database which conflicts with the device change.
        /// </summary>
        public Change DesktopChange { get; private set; }
        /// <summary>
        /// The change on the device database which conflicts with the desktop change.
        /// </summary>
        public Change DeviceChange { get; private set; }

        protected Conflict(SyncPlan plan, Change desktopChange, Change deviceChange)
        {
            // The plan is kept so the Resolve methods can drop the losing change from it; a
            // conflict alters the same plan the analyzer holds.
            Plan = plan;
            DesktopChange = desktopChange;
            DeviceChange = deviceChange;
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A 32-bit signed integer that is the hash code for this instance.
        /// </returns>
        public override int GetHashCode()
        {
           // Equals and GetHashCode both use only the element ids and change types of the two
           // changes, so equal conflicts always hash alike. Both throw if either change is null.
           // Example: desktop id "a" Modified against device id "b" Deleted equals any other
           // conflict with the same two ids and types.
           int hash = 23 + DesktopChange.ElementId.GetHashCode();
           hash = hash * 17 + DesktopChange.Type.GetHashCode();
           hash = hash * 17 + DeviceChange.ElementId.GetHashCode();
           hash = hash * 17 + DeviceChange.Type.GetHashCode();
           return hash;
        }

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// true if the specified object  is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The object to compare with the current object. </param>
        /// <filterpriority>2</filterpriority>
        public override bool Equals(object obj)
        {
            // A null or non-Conflict argument is never equal; any two Conflict subclasses compare
            // equal when their ids and types match.
            if (obj == null)
            {
                return false;
            }
            Conflict c = obj as Conflict;
            if (c == null)
            {
                return false;
            }
            return c.DesktopChange.ElementId == DesktopChange.ElementId &&
                c.DesktopChange.Type == DesktopChange.Type &&
                c.DeviceChange.ElementId == DeviceChange.ElementId &&
                c.DeviceChange.Type == DeviceChange.Type;
        }
    }
}
