using System;
using System.Collections.Generic;
using System.Globalization;
using LanviRo.Publishing.Plugins;

namespace LanviRo.Desktop.Views
{
    partial class PublishView
    {
        /// <summary>
        /// The value all the selected items hold for the metadata id, converted to the fallback's
        /// type (a check box's true or false becomes CheckState 1 or 0); the fallback when there is
        /// no item, an item lacks the value, or the items differ.
        /// </summary>
        private static T FindCommon<T>(int id, IEnumerable<MetadataValuesMap> metadatas, T fallback)
        {
            bool found = false;
            T common = fallback;
            foreach (MetadataValuesMap metadata in metadatas)
            {
                object value;
                if (!metadata.TryGetValue(id, out value) || value == null)
                    return fallback;

                var converted = (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
                if (!found)
                {
                    common = converted;
                    found = true;
                }
                else if (!EqualityComparer<T>.Default.Equals(common, converted))
                {
                    return fallback;
                }
            }
            return common;
        }
    }
}
