using System;
using System.Collections.Generic;
using Infragistics.Win.UltraWinTree;
using Solbenex.Components.DeviceAdapters;
using Wintellect.PowerCollections;

namespace LanviRo.Desktop.Classes
{
    /// <summary>
    /// Builds the model lists of the adapter binding dialog.
    /// </summary>
    public static class AdapterTreeFactory
    {
        /// <summary>
        /// One node per adapter, keyed by the adapter's Guid and tagged with the adapter, listed
        /// per brand in the order of their names.
        /// </summary>
        public static Dictionary<string, IEnumerable<UltraTreeNode>> GetNodesByPhoneBrand(MultiDictionary<string, Adapter> adaptersByPhoneBrand)
        {
            var nodesByBrand = new Dictionary<string, IEnumerable<UltraTreeNode>>();
            foreach (string brand in adaptersByPhoneBrand.Keys)
            {
                var nodes = new List<UltraTreeNode>();
                foreach (Adapter adapter in adaptersByPhoneBrand[brand])
                {
                    var node = new UltraTreeNode {Key = adapter.Guid, Text = adapter.Name};
                    node.Tag = adapter;
                    nodes.Add(node);
                }
                nodes.Sort((x, y) => string.Compare(x.Text, y.Text, StringComparison.CurrentCultureIgnoreCase));
                nodesByBrand.Add(brand, nodes);
            }
            return nodesByBrand;
        }
    }
}
