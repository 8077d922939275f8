using System.Collections.Generic;

namespace LanviRo.Publishing.Plugins
{
    /// <summary>
    /// The metadata values of one item, keyed by PublishableMetadata.Id.
    /// </summary>
    public class MetadataValuesMap : Dictionary<int, object>
    {
    }
}
