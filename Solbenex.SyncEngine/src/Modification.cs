namespace Solbenex.SyncEngine
{
    /// <summary>
    /// Pair of a source id and target id to form a modification pair.
    /// </summary>
    public class Modification
    {
        public Modification()
        {
        }

        /// <summary>
        /// SourceId is the id on the side the change comes from and TargetId the id on the side
        /// that receives it.
        /// </summary>
        public Modification(string sourceId, string targetId)
        {
            SourceId = sourceId;
            TargetId = targetId;
        }

        public string SourceId { get; set; }
        public string TargetId { get; set; }

        public override string ToString()
        {
            return string.Format("SourceId = {0}, TargetId = {1}", SourceId, TargetId);
        }
    }
}
