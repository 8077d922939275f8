namespace Solbenex.SyncEngine
{
    /// <summary>
    /// This class is used to store some arbitrary sync-related properties, such as
    /// configuration properties and the downtime of the synchronization database.
    /// </summary>
    public /* for testing */ class PropertyRecord
    {
        /// <summary>
        /// Properties are stored as plain key/value strings; callers parse the values themselves.
        /// </summary>
        public virtual int Id { get; set; }

        public virtual string Key { get; set; }

        public virtual string Value { get; set; }
    }
}
