/*
 * Groups optional NHibernate post-insert, post-update and post-delete listeners as settable
 * properties on one object.
 */
using NHibernate;
using NHibernate.Event;

namespace Solbenex.PersistentMediaLibrary
{
    public class PLEventListeners
    {
        public IPostInsertEventListener PostInsertEventListener { get; set; }
        public IPostUpdateEventListener PostUpdateEventListener { get; set; }
        public IPostDeleteEventListener PostDeleteEventListener { get; set; }
    }
}
